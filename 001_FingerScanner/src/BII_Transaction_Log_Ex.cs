/*
 * Native transaction log entry: id, index, a timestamp split into fields, transaction code and
 * data bytes, status, a 16-character name, duration, template size, error code, sensor and unit
 * ids, admin level and a 16-character message.
 */
using System.Runtime.InteropServices;
using System.Security;

public struct BII_Transaction_Log_Ex
	{
	/// <summary>
	/// The signed field is marshaled as a 4-byte unsigned value.
	/// </summary>
	[MarshalAs(UnmanagedType.U4)]
	public int id;
	public byte reserved_1;
	public byte index;
	public ushort year;
	public byte month;
	public byte day;
	public byte hour;
	public byte min;
	public byte sec;
	public byte trans_code;
	public byte flag_port;
	public byte trans_log_data_1;
	public byte trans_log_data_2;
	public byte trans_log_data_3;
	public byte reserved_2;
	public byte status;
	/// <summary>
	/// A fixed 16-character inline buffer; with no CharSet given it is marshaled as ANSI, and a
	/// longer string is cut to fit, with its terminator.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x10)]
	public string name;
	public ushort duration;
	public ushort template_size;
	public short error_code;
	public byte sensor_type;
	public byte unit_id;
	public byte admin_level;
	public byte rsz_3;
	public byte rsz_4;
	public byte rsz_5;
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x10)]
	public string ta_msg;
	}
