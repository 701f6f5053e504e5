/*
 * Native auto finger-detect record holding a current state, a stored state and two reserved words.
 */
using System.Security;

public struct BII_Auto_Fdetect
	{
	public uint currentState;
	public uint storedState;
	public uint reserved1;
	public uint reserved2;
	}
