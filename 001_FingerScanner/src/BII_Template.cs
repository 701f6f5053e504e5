using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Fixed native template record. Every ByValArray must be assigned an array of exactly its
/// SizeConst length before marshaling, for example name is 16 bytes and inphase is
/// GlobalParams.PACKED_ARRAY_SIZE bytes.
/// </summary>
public struct BII_Template
	{
	public uint id;
	public uint employee_id;
	public uint password;
	public byte sensor_version;
	public byte template_version;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x10)]
	public byte[] name;
	public byte finger;
	public byte admin_level;
	public byte schedule;
	public byte security_thresh;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x12)]
	public byte[] noise_level;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
	public byte[] corramb;
	public byte reference_x;
	public byte reference_y;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = GlobalParams.NUM_CORE)]
	public byte[] ihcore;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = GlobalParams.NUM_CORE)]
	public byte[] ivcore;
	public byte temp_xoffset;
	public byte temp_yoffset;
	public byte index;
	/// <summary>
	/// This large inline buffer makes up most of the struct's size.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = GlobalParams.PACKED_ARRAY_SIZE)]
	public byte[] inphase;
	}
