/*
 * Connection settings: the channel type, a serial port, device id, baud rate and an IP address
 * string.
 */
using System.Security;

public struct Communication_Options_Struct
	{
	public Communication_Type_Enum communicationType;
	public int serialPort;
	public int deviceID;
	public int baudRate;
	public string ipAddress;
	}
