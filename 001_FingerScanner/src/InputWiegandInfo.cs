/*
 * Wiegand data for one template id, held as two strings and a uint array.
 */
using System.Security;

public struct InputWiegandInfo
	{
	public uint templateID;
	public string wiegandString;
	public string extendedID;
	public uint[] wiegandArray;
	}
