/*
 * Wraps one fingerprint reader's native session for the rest of the application. It opens the link
 * over Ethernet or a serial port and stores the returned handle in the ScannerObject's
 * Terminal4GComms. Every later call passes that handle to an inherited BII_* function, so
 * OpenConnection must run before any template, log, mode, password or clock method, and
 * CloseConnection releases the handle. Template listing reads a count and then an info array from
 * the device, and turns each entry into a Template or UserTemplate, skipping IDs that IsExclude
 * flags. Depending on the method, device errors are either thrown with text from GetErrorMessage
 * or returned to the caller as raw codes.
 */
using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
using static dradavo.Desktop.FingerScanner.BLL.General.Writelog;
using dradavo.Desktop.FingerScanner.PPService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{
    public class Ralsalio4GCommand : SecureAdminApi.Commands
    {
        /// <summary>
        /// Only the ScannerObject constructor sets this, and every device method reads the handle
        /// from it.
        /// </summary>
        private ScannerObject scanner = null;
        /// <summary>
        /// Fixed port used for every Ethernet open; the ScannerObject's own Port value is only
        /// printed in log lines.
        /// </summary>
        private static UInt16 TCPIP_PORT = 10001;
        private static int TCPIP_TIMEOUT = 1000;

        public Ralsalio4GCommand()
        {

        }

        public Ralsalio4GCommand(ScannerObject currentReader)
        {
            scanner = currentReader;
        }

        public void OpenConnection()
        {
            // Cleared first so that any exception thrown below leaves the reader marked as not
            // live.
            scanner.IsConnectionLive = false;
            Communication_Options_Struct stcCommunicationOptions = new Communication_Options_Struct();
            stcCommunicationOptions.ipAddress = scanner.IpAddress;

            // The two checks are independent; a method other than these two leaves
            // communicationType at the struct's default value.
            if (scanner.ConnectionMethod == "Ethernet")
                stcCommunicationOptions.communicationType = Communication_Type_Enum.Ethernet;

            if (scanner.ConnectionMethod == "Serial")
            {
                stcCommunicationOptions.communicationType = Communication_Type_Enum.Serial;
                stcCommunicationOptions.serialPort = Convert.ToInt32(scanner.ComPort);
                stcCommunicationOptions.deviceID = Convert.ToInt32(scanner.NetworkID);
            }

            int numOfDevices = 0;

            if (stcCommunicationOptions.communicationType == Communication_Type_Enum.Ethernet)
            {
                // The native open reports failure through numOfDevices rather than the handle, so
                // a negative count becomes an exception with the device's error text; the handle
                // is stored before that check.
                scanner.Terminal4GComms = BII_Open_TCPIP_Unit_MT(stcCommunicationOptions.ipAddress, TCPIP_PORT, TCPIP_TIMEOUT, ref numOfDevices);
                if (numOfDevices < 0)
                {
                    Log.add_log(string.Format("Reader id {0} ({1}:{2})..Connection Error", scanner.ScannerIDString, scanner.IpAddress, scanner.Port));
                    throw new Exception(GetErrorMessage(numOfDevices));
                }

                Log.add_log(string.Format("Reader id {0} ({1}:{2})..Connected", scanner.ScannerIDString, scanner.IpAddress, scanner.Port));
                scanner.IsConnectionLive = true;
            }
            else
            {
                // Serial open, selected by the COM port number and the unit's network ID; a
                // negative count is thrown the same way as on the Ethernet path.
                scanner.Terminal4GComms = BII_Open_COM_Unit_MT(stcCommunicationOptions.serialPort, stcCommunicationOptions.deviceID, ref numOfDevices);
                if (numOfDevices < 0)
                    throw new Exception(GetErrorMessage(numOfDevices));

                // On the serial path the connection is marked live once the status check passes.
                // The reader settings carry no baud rate, so with a zero baud rate the unit keeps
                // its own.
                if (stcCommunicationOptions.baudRate > 0)
                    BII_Set_Baud_Rate_MT(scanner.Terminal4GComms, stcCommunicationOptions.baudRate);

                // numOfDevices is reused to hold the status result, and a negative status aborts
                // before the connection is marked live.
                if ((numOfDevices = BII_Status_MT(scanner.Terminal4GComms)) < 0)
                    throw new Exception(GetErrorMessage(numOfDevices));

                scanner.IsConnectionLive = true;
            }
        }

        public string GetErrorMessage(int errorCode)
        {
            // Builds "Device Error (code) - " followed by the text the native lookup writes into a
            // buffer of capacity 255; codes -28 and -412 get an extra sentence. Example: -412
            // gives "Device Error (-412) - " plus the device text and then "The template passed in
            // is not supported with the version".
            string errorstring = string.Format("Device Error ({0})", errorCode);
            try
            {
                errorstring += " - " + BII_Get_Error_String_MT(errorCode, 0, new StringBuilder(255)).ToString();
                if (errorCode == -28)
                    errorstring += " Mismatch with the current template admin level and those stored under the same ID";

                if (errorCode == -412)
                    errorstring += " The template passed in is not supported with the version";
            }
            catch (Exception err)
            {
                // A failing lookup is rethrown with only its message, so the original error code
                // is not part of that exception.
                throw new Exception("Error Occured: " + err.Message);
            }
            return errorstring;
        }

        /// <summary>
        /// Works on the ScannerObject passed in rather than the field; zeroing the handle makes a
        /// second call do nothing.
        /// </summary>
        public void CloseConnection(ScannerObject scanner)
        {
            if (scanner.Terminal4GComms != IntPtr.Zero)
            {
                BII_Close_Unit_MT(scanner.Terminal4GComms);
                scanner.Terminal4GComms = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns the native count unchanged, including negative error codes.
        /// </summary>
        public int GetTotalReaderTemplate()
        {
            return BII_Get_Num_Templates_MT(scanner.Terminal4GComms);
        }

        public List<Template> GetTemplatesIdList()
        {
            // A non-zero batch setting switches to paged retrieval; zero reads every template's
            // info in a single call.
            if (AppConfig.AddUsers4GBatch != 0)
            {
                //AS per reader limitation, we can retrieved limited templates from reader.
                //Retrieve the templates in batch to avoid timeout.
                Log.add_log(string.Format("4G batch processing started {0}", AppConfig.AddUsers4GBatch));
                return GetTemplatesIdListExt();
            }
            else
            {
                List<Template> templates = new List<Template>();

                int nbrTemplates = BII_Get_Num_Templates_MT(scanner.Terminal4GComms);
                if (nbrTemplates < 0)
                    throw new Exception(string.Format("Error while retrieve no. of templates. Code {0}", nbrTemplates));

                if (nbrTemplates == 0)
                    return templates;

                // The array is sized from the count just read, and the info call is limited to
                // this length.
                BII_Template_Info_List[] templateInfoList = new BII_Template_Info_List[nbrTemplates];

                int retrieved = BII_Get_All_Template_Info_List_MT(scanner.Terminal4GComms, templateInfoList, templateInfoList.Length);
                if (retrieved < 0)
                    throw new Exception(GetErrorMessage(retrieved));

                // Each info entry becomes one Template carrying its ID and finger index.
                foreach (BII_Template_Info_List info in templateInfoList)
                {
                    uint templateid = (uint)info.iTemplateId;
                    if (templateid.IsExclude())
                    {
                        continue;
                    }
                    Template newTemplate = new Template();
                    newTemplate.TemplateId = templateid;
                    newTemplate.FingerIndex = info.iIndex;
                    newTemplate.BioDataType = BioType.FingerPrintTemplate;
                    templates.Add(newTemplate);
                }

                return templates;
            }
        }

        /// <summary>
        /// Reads template info in pages of AppConfig.AddUsers4GBatch entries, using 1-based start
        /// positions. Example: 250 templates with a batch of 100 give 2 full pages and a remainder
        /// of 50, so 3 pages start at 1, 101 and 201. A batch size of zero would throw
        /// DivideByZeroException at the division.
        /// </summary>
        public List<Template> GetTemplatesIdListExt()
        {
            List<Template> templates = new List<Template>();

            int nbrTemplates = BII_Get_Num_Templates_MT(scanner.Terminal4GComms);
            if (nbrTemplates < 0)
                throw new Exception(string.Format("Error while retrieve no. of templates. Code {0}", nbrTemplates));

            if (nbrTemplates == 0)
                return templates;

            int batchSize = AppConfig.AddUsers4GBatch;
            int pageCount = nbrTemplates / batchSize;
            int remainder = nbrTemplates % batchSize;
            if (remainder > 0)
                pageCount++;

            for (int idx = 1; idx <= pageCount; idx++)
            {
                int startTempNo = (idx - 1) * batchSize;
                // Turns the 0-based offset into a 1-based position: offset 0 becomes 1 and offset
                // 200 becomes 201.
                startTempNo = startTempNo == 0 ? 1 : startTempNo + 1;

                int currentNumOfTempRetrieved = 0;
                int readIdx = 0;

                BII_Template_Info_List_Ext[] templateInfoList = new BII_Template_Info_List_Ext[batchSize];
                // The device reports in currentNumOfTempRetrieved how many slots it filled; the
                // last page can fill fewer than batchSize.
                int retrieved = BII_Get_Requested_Template_Information_MT(scanner.Terminal4GComms, startTempNo, batchSize, templateInfoList, ref currentNumOfTempRetrieved);
                if (retrieved < 0)
                    throw new Exception("Failed to get template list.");

                foreach (BII_Template_Info_List_Ext info in templateInfoList)
                {
                    // Stops at the filled count so that unused array slots are not turned into
                    // templates; readIdx also advances for excluded entries, so they still count
                    // toward that limit.
                    if (readIdx == currentNumOfTempRetrieved)
                        break;

                    uint templateid = info.iTemplateId;
                    if (templateid.IsExclude())
                    {
                        readIdx++;
                        continue;
                    }
                    Template newTemplate = new Template();
                    newTemplate.TemplateId = templateid;
                    newTemplate.FingerIndex = info.iIndex;
                    newTemplate.BioDataType = BioType.FingerPrintTemplate;
                    templates.Add(newTemplate);
                    readIdx++;
                }

                // Logs the per-page count as the device returned it, before excluded IDs are
                // removed.
                Log.add_log(string.Format("Reader Template Count={0}", currentNumOfTempRetrieved));
            }

            Log.add_log(string.Format("Export Folder Count={0}", templates.Count));
            return templates;
        }

        /// <summary>
        /// Scans the full info list and keeps only entries whose ID matches, one per stored finger
        /// index; an excluded ID gives an empty list even when the device holds it.
        /// </summary>
        public List<UserTemplate> GetTemplatesById(uint templateid)
        {
            List<UserTemplate> templates = new List<UserTemplate>();

            int nbrTemplates = BII_Get_Num_Templates_MT(scanner.Terminal4GComms);
            if (nbrTemplates < 0)
                throw new Exception(string.Format("Error while retrieve no. of templates. Code {0}", nbrTemplates));

            if (nbrTemplates == 0)
                return templates;

            BII_Template_Info_List[] templateInfoList = new BII_Template_Info_List[nbrTemplates];

            int retrieved = BII_Get_All_Template_Info_List_MT(scanner.Terminal4GComms, templateInfoList, templateInfoList.Length);
            if (retrieved < 0)
                throw new Exception(GetErrorMessage(retrieved));

            foreach (BII_Template_Info_List info in templateInfoList)
            {
                uint id = (uint)info.iTemplateId;
                if (id != templateid)
                    continue;

                if (id.IsExclude())
                {
                    continue;
                }

                UserTemplate newTemplate = new UserTemplate();
                int adminLevel = info.cAdmin_level;
                newTemplate.TemplateId = id;
                newTemplate.FingerIndex = info.iIndex;
                newTemplate.BioDataType = BioType.FingerPrintTemplate;
                newTemplate.UserAccessLevel = adminLevel;
                // GetLevels only defines levels 0 and 1. Any other admin level is shown as its
                // number.
                string levelName;
                newTemplate.UserAccessString = GetLevels().TryGetValue(adminLevel, out levelName) ? levelName : adminLevel.ToString();
                templates.Add(newTemplate);
            }

            return templates;
        }

        /// <summary>
        /// Only a return of exactly 1 counts as success; the filled struct is then converted to
        /// bytes and trimmed by the extension methods.
        /// </summary>
        public byte[] RetrieveTemplateFromReader(uint id, int index)
        {
            BII_Template template = default(BII_Template);

            int result = BII_Get_Template_MT(scanner.Terminal4GComms, id, index, ref template);
            if (result != 1)
                throw new Exception("Error Occured: Template=" + id.ToString() + " index=" + index.ToString() + " cannot be retrieved from the device.");

            return template.GetBytes().TrimTemplateSize();
        }

        /// <summary>
        /// Same native call with no checks, so the caller gets both the raw code and the filled
        /// struct.
        /// </summary>
        public int RetrieveRawTemplateFromReader(uint id, int index, ref BII_Template biiTemplate)
        {
            return BII_Get_Template_MT(scanner.Terminal4GComms, id, index, ref biiTemplate);
        }

        public byte[] ConvertToByte(BII_Template template)
        {
            byte[] templatebytes = null;
            try
            {
                templatebytes = template.GetBytes();
                templatebytes = templatebytes.TrimTemplateSize();
            }
            catch (Exception err)
            {
                // Wraps any failure in conversion or trimming, keeping the full text of the inner
                // exception.
                throw new Exception("Error Occured: Template cannot be converted to byte format." + err.ToString());
            }
            return templatebytes;
        }

        public void EraseLog()
        {
            int result = -1;
            result = BII_Erase_Transaction_Log_MT(scanner.Terminal4GComms, 1, 0); //erase all transaction logs
            // A negative result is thrown with both the code and the device's text for it.
            if (result < 0)
                throw new Exception(string.Format("Error occured: {0}, ", result) + GetErrorMessage(result));
        }

        /// <summary>
        /// Reads all device log entries in one call. numberOfTransFound receives the count before
        /// the read, so the caller has it even if the read throws. A negative count returns null
        /// without reading and leaves retCode unchanged.
        /// </summary>
        public BII_Transaction_Log_Ex[] ReadLogFromReader(ref int retCode, ref int numberOfTransFound)
        {
            int numberOfTransactions = BII_Get_Num_Transaction_Log_MT(scanner.Terminal4GComms, 0);
            numberOfTransFound = numberOfTransactions;

            if (numberOfTransactions < 0)
                return null;

            BII_Transaction_Log_Ex[] transactions = new BII_Transaction_Log_Ex[numberOfTransactions];
            // numberOfTransactions is passed by ref together with an array sized from the earlier
            // count.
            int result = BII_Read_Transaction_Log_Ex_MT(scanner.Terminal4GComms, 0, 1, ref numberOfTransactions, transactions);
            retCode = result;

            if (result < 0)
            {
                throw new Exception(string.Format("Error occured: {0}, ", result) + GetErrorMessage(result));
            }

            return transactions;
        }

        /// <summary>
        /// callReturned is set to true when the native call returns without throwing. That means
        /// the rethrow below only runs when the call itself threw. Device error codes are returned
        /// to the caller, not thrown.
        /// </summary>
        public int PushTemplateToReader(byte[] templateData)
        {
            Exception callException = null;
            bool callReturned = false;
            int ERR_CODE = -2;
            try
            {
                ERR_CODE = BII_Send_Index_Template_MT(scanner.Terminal4GComms, templateData, 0, 0);
                callReturned = true;
            }
            catch (Exception Ex)
            {
                callException = Ex;
            }
            if (!callReturned)
            {
                if (callException != null) throw new Exception(callException.ToString());
            }
            return ERR_CODE;
        }

        /// <summary>
        /// The ID and index arrays go to the device with the count given by the caller, and the
        /// return code is passed back unchecked.
        /// </summary>
        public int RemoveTemplateFromReader(uint[] templateIdList, int[] fingerIndexList, int numberOfTemplates)
        {
            return BII_Erase_Templates_MT(scanner.Terminal4GComms, templateIdList, fingerIndexList, numberOfTemplates, 0);
        }

        public int ClearReader()
        {
            return BII_Erase_Templates_MT(scanner.Terminal4GComms, new uint[0], new int[0], -1, 0);
        }

        /// <summary>
        /// Builds a new dictionary on each call; GetTemplatesById uses it to name admin levels.
        /// </summary>
        public Dictionary<int, string> GetLevels()
        {
            Dictionary<int, string> levels = new Dictionary<int, string>();
            levels.Add(0, "User Id");
            levels.Add(1, "VStation Enroll Id");
            return levels;
        }

        /// <summary>
        /// The PIN is copied into a StringBuilder for the native call. If the call throws, ERR_CODE
        /// was never assigned, so the exception text shows -2 followed by the inner exception;
        /// device error codes are returned, not thrown.
        /// </summary>
        public int SetDevicePassword(string pin)
        {
            Exception callException = null;
            bool callReturned = false;
            int ERR_CODE = -2;
            StringBuilder s = new StringBuilder();
            try
            {
                s.Append(pin);
                ERR_CODE = BII_Set_Device_Password_MT(scanner.Terminal4GComms, s);
                callReturned = true;
            }
            catch (Exception Ex)
            {
                callException = Ex;
            }
            if (!callReturned)
            {
                if (callException != null) throw new Exception("Error code: " + Convert.ToString(ERR_CODE) + "\r\n" + "Description:" + callException.ToString());
            }
            return ERR_CODE;
        }

        /// <summary>
        /// Sends tna as the time and attendance mode, with the other two arguments fixed. Return
        /// codes come back unchanged; only a thrown call raises an exception, whose message then
        /// carries -2.
        /// </summary>
        public int SetTnA(int tna)
        {
            Exception callException = null;
            bool callReturned = false;
            int ERR_CODE = -2;

            try
            {
                ERR_CODE = BII_Set_Time_And_Attendance_Mode_MT(scanner.Terminal4GComms, 1, tna, 0);
                callReturned = true;
            }
            catch (Exception Ex)
            {
                callException = Ex;
            }
            if (!callReturned)
            {
                if (callException != null) throw new Exception("Error code: " + Convert.ToString(ERR_CODE) + "\r\n" + "Description:" + callException.ToString());
            }
            return ERR_CODE;
        }

        /// <summary>
        /// Returns the time and attendance mode read from the device. The job costing mode is
        /// discarded.
        /// </summary>
        public int GetTnA()
        {
            int ERR_CODE = -1;
            int taMode = -1;
            int JobcostingMode = -1;

            ERR_CODE = BII_Get_Time_And_Attendance_Mode_MT(scanner.Terminal4GComms, ref taMode, ref JobcostingMode);
            if (ERR_CODE < 0)
                throw new Exception(GetErrorMessage(ERR_CODE));

            return taMode;
        }

        /// <summary>
        /// Copies the calendar fields into the device struct and drops milliseconds. DateTime keeps
        /// each field within its byte or Int16 range. Error handling is the same as in SetTnA.
        /// </summary>
        public int SetReaderTimeDate(DateTime dateTime)
        {
            Exception callException = null;
            bool callReturned = false;
            int ERR_CODE = -2;

            try
            {
                BII_DateTime_Struct dt = new BII_DateTime_Struct();
                dt.day = (byte)dateTime.Day;
                dt.month = (byte)dateTime.Month;
                dt.year = (Int16)dateTime.Year;
                dt.hour = (byte)dateTime.Hour;
                dt.min = (byte)dateTime.Minute;
                dt.sec = (byte)dateTime.Second;
                ERR_CODE = BII_Set_Date_TimeEx_MT(scanner.Terminal4GComms, ref dt, 0);

                callReturned = true;
            }
            catch (Exception Ex)
            {
                callException = Ex;
            }
            if (!callReturned)
            {
                if (callException != null) throw new Exception("Error code: " + Convert.ToString(ERR_CODE) + "\r\n" + "Description:" + callException.ToString());
            }
            return ERR_CODE;
        }
    }
}
