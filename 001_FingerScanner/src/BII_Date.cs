/*
 * Date as three separate ints for day, month and year.
 */
using System.Security;

public struct BII_Date
	{
	public int date;
	public int month;
	public int year;
	}
