/*
 * Declares constants and interop structures for use with the native VSeries.dll library. The
 * constants cover numeric codes for proximity card types and fingerprint template data formats,
 * array and core counts, and negative error codes. The structs fix their unmanaged layout through
 * field order and MarshalAs sizes. BII_Unit_Info embeds BII_Version_Info and adds small accessors,
 * including formatting of its MAC addresses for display.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

    public class GlobalParams
    {
        /// <summary>
        /// Because this is a const, it can appear in attribute arguments such as DllImport.
        /// </summary>
        public const String DllName = "VSeries.dll";

        public   const int MIFARE  = 1;    // Types of Proximity Supported 
        public   const int IClass  = 2;
        public   const int DesFire = 3;
        public   const int Prox    = 4;
        public   const int MIFARE_PLUS = 5;

        /// <summary>
        /// These are template data format codes numbered 0 to 6.
        /// </summary>
        public   const int FPR_DATA_FORMAT_VUR = 0;
        public   const int FPR_DATA_FORMAT_TEM = 1;
        public   const int FPR_DATA_FORMAT_ANSI = 2;
	    public   const int FPR_DATA_FORMAT_TMS = 3;
	    public   const int FPR_DATA_FORMAT_MTM = 4;
	    public   const int FPR_DATA_FORMAT_MUR = 5;
	    public   const int FPR_DATA_FORMAT_BUR = 6;

        public  const int PACKED_ARRAY_SIZE = 5500;
        public   const int NUM_CORE = 3;

        /// <summary>
        /// These error codes are static fields rather than const, so they can change at run time
        /// and cannot serve as switch case labels or attribute arguments.
        /// </summary>
        public static int BII_ERR_ACK_REC_NO_REQ = -105;
        public static int BIT_ERR_ACK_REC_NO_REQ_VSTATION = -16;
        public static int BYT_LOW_ENROLL_QUALITY_OR_CONTENT = -1026;
    }

  
    //Version info structure
    public struct BII_Version_Info
    {
        /// <summary>
        /// Each string is marshalled inline as a fixed 20-character buffer, so the struct's
        /// unmanaged size and offsets follow from these constants and the field order. Resizing or
        /// reordering a field shifts every field after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string mask;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string majorVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string minorVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string kernelVesion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string fpgaVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string lcdVersion;

        public string GetFullVersion()
        {
            // The mask followed by the major and minor version, 60 characters for the three fields.
            return new StringBuilder(60).Append(mask).Append(majorVersion).Append(minorVersion).ToString();
        }

        public string GetKernelVersion()
        {
            return kernelVesion;
        }

        public string GetFPGAVersion()
        {
            return fpgaVersion;
        }
        public string GetLCDVersion()
        {
            return lcdVersion;
        }
    }

    //Unit info Structure
    public struct BII_Unit_Info {
        /// <summary>
        /// Struct fields default to sequential layout, so declaration order here is the unmanaged
        /// field order, including the nested version and sensor structs.
        /// </summary>
        public BII_Unit_Type unitType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string serialNumber;
        public BII_Version_Info versionInfo;
        public int extendedWiegandIdMode;
        public int veriSeriesPortProtocol;
        public uint unitTemplateFormat;
        public UserRecordOption userRecordOption;
        public int noOfTemplates;
        public int maxTemplates;
        public BII_Sensor_Param sensorParam;
        public int dhcpMode;
        /// <summary>
        /// Both MAC addresses are inline 6-byte arrays. A default-constructed struct leaves them
        /// null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] ethernetMacAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] wlanMacAddress;


        public bool IsWiegandExtendedIDModeEnabled()
        {
            // Only the value 1 counts as enabled; any other number reads as disabled, the same
            // rule IsDHCPModeEnabled applies.
            return extendedWiegandIdMode == 1;
        }

        public String GetSerialNumber()
        {
            return serialNumber;
        }

        public int GetEnrolledTemplates()
        {
            return noOfTemplates;
        }

        public int GetMaximumTemplates()
        {
            return maxTemplates;
        }
        public bool IsDHCPModeEnabled()
        {
            return dhcpMode == 1;
        }

        public String GetEthernetMacAddress()
        {
            return FormatMacAddress(ethernetMacAddress);
        }

        public String GetWLANMacAddress()
        {
            return FormatMacAddress(wlanMacAddress);
        }

        /// <summary>
        /// Each byte is written as two uppercase hex digits separated by colons, so
        /// {0x00,0x1A,0x2B,0x3C,0x4D,0x5E} gives "00:1A:2B:3C:4D:5E". Zero bytes are counted along
        /// the way, and when every byte is zero an empty string is returned instead of
        /// "00:00:00:00:00:00".
        /// </summary>
        private String FormatMacAddress(byte[] macAddress)
        {
            StringBuilder sb = new StringBuilder(20);
            int cnt = 0;
            for (int i = 0; i < macAddress.Length; i++)
            {
                sb.AppendFormat("{0:X2}", macAddress[i]);
                if (macAddress[i] == 0x0)
                {
                    cnt++;
                }
                // A colon follows every byte except the last.
                if (!(i == macAddress.Length - 1))
                {
                    sb.Append(":");
                }
            }
            if (cnt == macAddress.Length)

            {
                return string.Empty;
            }
            return sb.ToString();
        }

    }
