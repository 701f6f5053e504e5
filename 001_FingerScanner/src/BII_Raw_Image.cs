/*
 * Raw image header like BII_Raw, but the pixels are referenced through an IntPtr rather than held
 * inline.
 */
using System;
using System.Security;

public struct BII_Raw_Image
	{
	public int nxPix;
	public int nyPix;
	public int bitsPerPixel;
	public IntPtr pImage;
	}
