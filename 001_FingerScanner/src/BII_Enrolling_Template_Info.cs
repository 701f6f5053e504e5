/*
 * Groups a template byte array, a BII_Raw image and three int results for one enrollment step.
 */
using System.Security;

public struct BII_Enrolling_Template_Info
	{
	public byte[] template;
	public BII_Raw fingerImage;
	public int quality;
	public int content;
	public int result;
	}
