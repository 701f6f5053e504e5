/*
 * Native admin-list record: a uint id, three inline pad bytes, then a one-byte index.
 */
using System.Runtime.InteropServices;
using System.Security;

public struct BII_AdminList
	{
	public uint id;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
	public byte[] pad;
	public byte index;
	}
