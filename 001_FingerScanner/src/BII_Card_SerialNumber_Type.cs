/*
 * Native card record: an 8-byte inline serial number buffer followed by four ints, laid out in
 * declaration order.
 */
using System.Runtime.InteropServices;
using System.Security;

public struct BII_Card_SerialNumber_Type
	{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
	public byte[] cCardSerialNumber;
	public int iCardType;
	public int iCardSubType;
	public int iCSNLength;
	public int Reserved1;
	}
