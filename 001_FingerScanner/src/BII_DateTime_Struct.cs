/*
 * Compact native date-time: a short year followed by one byte each for month, day, hour, minute
 * and second.
 */
using System.Security;

public struct BII_DateTime_Struct
	{
	public short year;
	public byte month;
	public byte day;
	public byte hour;
	public byte min;
	public byte sec;
	}
