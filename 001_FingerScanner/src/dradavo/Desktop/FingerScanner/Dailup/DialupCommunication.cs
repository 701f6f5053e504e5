using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace dradavo.Desktop.FingerScanner.Dailup
{
    /// <summary>
    /// Matches the Windows RAS entry-name struct. dwSize must be set to Marshal.SizeOf of this
    /// struct, and that size depends on the CharSet chosen.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct RasEntryName
    {
        public int dwSize; // must be set to the correct size
        /// <summary>
        /// The buffer holds 257 characters, RAS_MaxEntryName plus 1 for the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)RasFieldSizeConstants.RAS_MaxEntryName + 1)]
        public string szEntryName;
    }
    /// <summary>
    /// Field lengths from the Windows RAS headers. The struct buffers add 1 to these for the
    /// terminator.
    /// </summary>
    internal enum RasFieldSizeConstants
    {
        /// <summary>
        /// max length of a device type name
        /// </summary>
        RAS_MaxDeviceType = 16,

        /// <summary>
        /// max length of a phone number 
        /// </summary>
        RAS_MaxPhoneNumber = 128,

        /// <summary>
        /// max length of an Ip address
        /// </summary>
        RAS_MaxIpAddress = 15,

        /// <summary>
        /// max length of an IPX address
        /// </summary>
        RAS_MaxIpxAddress = 21,

        /// <summary>
        /// max size of an entry name (including terminating null)
        /// </summary>
        RAS_MaxEntryName = 256,

        /// <summary>
        /// max length of a device name
        /// </summary>
        RAS_MaxDeviceName = 128,

        /// <summary>
        /// max length of a callback number
        /// </summary>
        RAS_MaxCallbackNumber = 48,


        /// <summary>
        /// max length for an area code
        /// </summary>
        RAS_MaxAreaCode = 10,

        /// <summary>
        /// max length of pad type name
        /// </summary>
        RAS_MaxPadType = 32,

        /// <summary>
        /// max length of an X.25 address
        /// </summary>
        RAS_MaxX25Address = 200,

        /// <summary>
        /// max length of facilities for x.25
        /// </summary>
        RAS_MaxFacilities = 200, //max length of facilities

        /// <summary>
        /// max length of user data for x.25
        /// </summary>
        RAS_MaxUserData = 200,

        /// <summary>
        /// max length of a reply message
        /// </summary>
        RAS_MaxReplyMessage = 1024,

        /// <summary>
        /// max DNS suffix length
        /// </summary>
        RAS_MaxDnsSuffix = 256,

        /// <summary>
        /// maximum username length from winnt42.h
        /// </summary>
        UNLEN = 256,    

        /// <summary>
        /// maximum password length
        /// </summary>
        PWLEN = 256,   

        /// <summary>
        /// maximum domain name length from winnt42.h
        /// This length (15) can be different if using NT 3.51 version
        /// </summary>
        DNLEN = 15     
    };


    /// <summary>
    /// The same 16-byte layout as a Windows GUID. Data4 must be exactly 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct GUID
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
    }

    /// <summary>
    /// A 64-bit locally unique id split into two 32-bit halves.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct LUID
    {
        private int LowPart;
        private int HighPart;
    }

    #region RASCONN structure

    /// <summary>
    /// Matches the Windows RASCONN layout. dwSize must equal Marshal.SizeOf of this struct before
    /// calling into RAS.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct RASCONN
    {
        public int dwSize;
        public IntPtr hrasconn;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)RasFieldSizeConstants.RAS_MaxEntryName + 1)]
        public string szEntryName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)RasFieldSizeConstants.RAS_MaxDeviceType + 1)]
        public string szDeviceType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)RasFieldSizeConstants.RAS_MaxDeviceName + 1)]
        public string szDeviceName;
        /// <summary>
        /// 260 is the Windows MAX_PATH length for the phonebook path.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szPhonebook;
        /// <summary>
        /// dwSubEntry and guidEntry extend the basic layout, so dwSize must reflect them.
        /// </summary>
        public int dwSubEntry;
        public GUID guidEntry;
    }
    #endregion
}
