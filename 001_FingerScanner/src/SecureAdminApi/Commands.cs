/*
 * Declares the P/Invoke entry points into the unmanaged reader library named by
 * GlobalParams.DllName. A session starts with BII_Open_TCPIP_Unit_MT or BII_Open_COM_Unit_MT,
 * which return an IntPtr handle, and every other call takes that handle as its first argument
 * until BII_Close_Unit_MT. Two exports are private and sit behind public wrappers of the same
 * name. One wrapper returns a filled StringBuilder, and the other pads a template to full size
 * before sending it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SecureAdminApi
{
    /// <summary>
    /// The calls of the 4G reader library (GlobalParams.DllName). A negative int result is an
    /// error code of the library.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// CharSet.Ansi marshals ipAddress as a single-byte string. numberOfDevices is passed by
        /// ref so the library can write a count back into the caller's variable.
        /// </summary>
        [DllImport(GlobalParams.DllName, CharSet = CharSet.Ansi)]
        public static extern IntPtr BII_Open_TCPIP_Unit_MT(string ipAddress, ushort port, int timeout, ref int numberOfDevices);

        [DllImport(GlobalParams.DllName)]
        public static extern IntPtr BII_Open_COM_Unit_MT(int port, int deviceId, ref int numberOfDevices);

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Set_Baud_Rate_MT(IntPtr handle, int baudRate);

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Status_MT(IntPtr handle);

        /// <summary>
        /// EntryPoint binds this private method to the real export, which leaves the export's own
        /// name free for the public wrapper below.
        /// </summary>
        [DllImport(GlobalParams.DllName, EntryPoint = "BII_Get_Error_String_MT", CharSet = CharSet.Ansi)]
        private static extern int Get_Error_String(int errorCode, int language, StringBuilder errorString);

        /// <summary>
        /// Fills errorString with the library's text for the code and returns it.
        /// </summary>
        public static StringBuilder BII_Get_Error_String_MT(int errorCode, int language, StringBuilder errorString)
        {
            // The StringBuilder is marshalled as a buffer of its current Capacity, so the caller
            // must size it before the call. The library's int result is dropped, and the caller
            // only gets the builder back.
            Get_Error_String(errorCode, language, errorString);
            return errorString;
        }

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Close_Unit_MT(IntPtr handle);

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Get_Num_Templates_MT(IntPtr handle);

        /// <summary>
        /// [In, Out] copies the array both ways, so entries the library writes reach the caller's
        /// array.
        /// </summary>
        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Get_All_Template_Info_List_MT(IntPtr handle, [In, Out] BII_Template_Info_List[] list, int length);

        /// <summary>
        /// retrieved is passed by ref and holds the count the library writes back after the call.
        /// </summary>
        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Get_Requested_Template_Information_MT(IntPtr handle, int start, int count, [In, Out] BII_Template_Info_List_Ext[] list, ref int retrieved);

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Get_Template_MT(IntPtr handle, uint id, int index, ref BII_Template template);

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Erase_Transaction_Log_MT(IntPtr handle, int eraseAll, int count);

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Get_Num_Transaction_Log_MT(IntPtr handle, int option);

        /// <summary>
        /// numberOfTransactions is passed by ref, so the library can read it and write it back.
        /// </summary>
        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Read_Transaction_Log_Ex_MT(IntPtr handle, int start, int option, ref int numberOfTransactions, [In, Out] BII_Transaction_Log_Ex[] transactions);

        [DllImport(GlobalParams.DllName, EntryPoint = "BII_Send_Index_Template_MT")]
        private static extern int Send_Index_Template(IntPtr handle, byte[] template, int option1, int option2);

        /// <summary>
        /// The library reads a whole BII_Template, so a template trimmed of its trailing zeros is
        /// padded back to that size first.
        /// </summary>
        public static int BII_Send_Index_Template_MT(IntPtr handle, byte[] template, int option1, int option2)
        {
            // The buffer is the larger of the two sizes. A 100-byte template with a larger
            // BII_Template becomes a buffer of the struct's size with zeros after byte 100. A
            // template longer than the struct is sent whole.
            byte[] whole = new byte[Math.Max(template.Length, Marshal.SizeOf(typeof(BII_Template)))];
            Array.Copy(template, whole, template.Length);
            return Send_Index_Template(handle, whole, option1, option2);
        }

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Erase_Templates_MT(IntPtr handle, uint[] ids, int[] indexes, int numberOfTemplates, int option);

        /// <summary>
        /// The password goes out as an ANSI buffer built from the StringBuilder.
        /// </summary>
        [DllImport(GlobalParams.DllName, CharSet = CharSet.Ansi)]
        public static extern int BII_Set_Device_Password_MT(IntPtr handle, StringBuilder password);

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Set_Time_And_Attendance_Mode_MT(IntPtr handle, int option, int mode, int jobCosting);

        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Get_Time_And_Attendance_Mode_MT(IntPtr handle, ref int mode, ref int jobCosting);

        /// <summary>
        /// ref passes the struct by address, so the library reads the caller's BII_DateTime_Struct
        /// in place.
        /// </summary>
        [DllImport(GlobalParams.DllName)]
        public static extern int BII_Set_Date_TimeEx_MT(IntPtr handle, ref BII_DateTime_Struct dateTime, int option);
    }
}
