/*
 * Extended native template summary: id, index, status bytes, a 16-byte name, size, mode and expiry
 * settings, several BII_Date values, a 100-byte dm block and 22 reserved bytes.
 */
using System.Runtime.InteropServices;
using System.Security;

public struct BII_Template_Info_List_Ext
	{
	public uint iTemplateId;
	public int iIndex;
	public byte cAdmin_level;
	public byte cBinNumber;
	public byte cDM_content;
	public byte cDM_state;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x10)]
	public byte[] szName;
	public uint iUpdateExtendedInfo;
	public uint iTemplateSize;
	public int iUserMode;
	public int iChkExpiryDate;
	/// <summary>
	/// With default packing, three padding bytes follow this byte, so templateExpDate starts at
	/// offset 48 rather than 45.
	/// </summary>
	public byte iBiometricType;
	public BII_Date templateExpDate;
	public uint iDoorDuration;
	public BII_Date dmStartDate;
	public BII_Date dmEndDate;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
	public byte[] dm;
	public byte smartCardUserMode;
	public byte noBiometricData;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x16)]
	public byte[] bytreserved2;
	}
