/*
 * Raw image header with width, height and bit depth, plus a 9-byte inline pixel array.
 */
using System.Runtime.InteropServices;
using System.Security;

public struct BII_Raw
	{
	public int nxPix;
	public int nyPix;
	public int bitsPerPixel;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
	public byte[] pImage;
	}
