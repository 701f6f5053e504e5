/*
 * Sensor settings: discharge time and current, a sensor number and the nx and ny dimensions.
 */
using System.Security;

public struct BII_Sensor_Param
	{
	public uint discharge_time;
	public uint discharge_current;
	public int sensor;
	public int nx;
	public int ny;
	}
