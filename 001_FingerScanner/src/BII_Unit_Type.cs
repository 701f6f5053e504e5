/*
 * Unit type record with comparison and product ints and a reserved word.
 */
using System.Security;

public struct BII_Unit_Type
	{
	public int comparison;
	public int product;
	public uint reserved2;
	}
