/*
 * Smartcard manufacturer record holding only an 8-byte inline serial number.
 */
using System.Runtime.InteropServices;
using System.Security;

public struct BII_Smartcard_Manufacturer_Info
	{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
	public byte[] serialNumber;
	}
