/*
 * Result for one card-only template: user id, user index and result code.
 */
using System.Security;

public struct BII_Template_CardOnly_Extended_Info_Result
	{
	public int iUserId;
	public int iUserIndex;
	public int iResult;
	}
