/*
 * Native template summary: an id, five single-byte fields and a 20-byte inline name.
 */
using System.Runtime.InteropServices;
using System.Security;

public struct BII_Template_Info_List
	{
	/// <summary>
	/// The signed field is marshaled as a 4-byte unsigned value.
	/// </summary>
	[MarshalAs(UnmanagedType.U4)]
	public int iTemplateId;
	public byte iIndex;
	public byte cAdmin_level;
	public byte cBinNumber;
	public byte cDM_content;
	public byte cDM_state;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
	public byte[] Name;
	}
