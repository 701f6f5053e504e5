/*
 * Card-only template record for native calls, carrying a pointer and size for template data, a
 * user id, a 16-byte name, a 64-byte card serial, expiry, access and door settings, and six
 * reserved ints.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

public struct BII_Template_CardOnly_Extended_Info_List
	{
	public int iTemplateSize;
	/// <summary>
	/// An IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so this struct's size and
	/// offsets depend on process bitness.
	/// </summary>
	public IntPtr TemplateDataPointer;
	public uint iUserId;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x10)]
	public byte[] szName;
	public int iCardType;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x40)]
	public byte[] cCardSerialNumber;
	public uint iUpdateExtendedInfo;
	public int iChkExpiryDate;
	public BII_Date templateExpDate;
	public int iProxAccessRule;
	public int iSmartCardUserMode;
	public uint iDoorDuration;
	public uint iDoorId;
	public int iAccessSchedule;
	public int reserved1;
	public int reserved2;
	public int reserved3;
	public int reserved4;
	public int reserved5;
	public int reserved6;
	}
