/*
 * Selects between a serial and an Ethernet connection.
 */
using System.Security;

public enum Communication_Type_Enum
	{
	Serial,
	Ethernet
	}
