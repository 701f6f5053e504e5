/*
 * Pulls the transaction log from one reader through Ralsalio4GCommand and turns each entry into a
 * comma-separated line under a header row. The lines are written to a .dat file in the outbox
 * folder, after which the device log can be erased. GetTransactionLog drives the header, read and
 * write steps in order and returns a status string, not the path itself. The constructor's erase
 * flag and time and attendance mode decide whether erasing may happen and whether two extra
 * columns are added; CleanUpResources resets both and drops the scanner and command references.
 */
using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
using static dradavo.Desktop.FingerScanner.BLL.General.Writelog;
using System;
using System.Linq;
using System.Text;

namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{
    public class ReaderLog
    {
        /// <summary>
        /// Both this flag and AppConfig.EraseLog must be true before the device log is erased.
        /// </summary>
        private bool Eraselog = false;
        /// <summary>
        /// A value of 1 adds the TA_Msg and JobCost columns and accepts one more transaction code
        /// as verified; any other value uses the base format.
        /// </summary>
        private int TnAmode = -1;
        private ScannerObject scanner = null;
        private Ralsalio4GCommand command = null;
        public ReaderLog()
        {
            
        }
        public ReaderLog(bool eraselog, int tnamode, ScannerObject scanner,Ralsalio4GCommand cmd)
        {
            Eraselog = eraselog;
            TnAmode = tnamode;
            this.scanner = scanner;
            this.command = cmd;
        }
        public void CleanUpResources()
        {
            Eraselog = false;
            TnAmode = -1;
            scanner = null;
            command = null;
        }
        public string GetTransactionLog()
        {
            // The date parts are zero-padded to a fixed width (yyyyMMddHHmmss), so reads in
            // different seconds cannot produce the same name.
            string filepath = Paths.Outbox() + String.Format("{0}_syrovexlog_{1:D4}{2:D2}{3:D2}{4:D2}{5:D2}{6:D2}.dat", scanner.ScannerIDString, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            StringBuilder logdata = new StringBuilder();
            StringBuilder logdataHeader = new StringBuilder();
            // ProcessTaLog overwrites filepath with status text, so the real file path is kept
            // here for the write.
            string backuppath = filepath;
            try
            {
                ProcessTaLogHeader(logdataHeader);
                ProcessTaLog(logdata, ref filepath);
                // When no entries were read, no file is written, and so the device log is never
                // erased. A failed write replaces the status text with a failure.
                if (logdata.Length != 0)
                {
                    if (!WriteTaLog(backuppath, logdataHeader, logdata))
                        filepath = string.Format("FAILED: Writing log {0}", backuppath);
                }
            }
            catch (Exception err)
            {
                // Any other exception is only logged, and whatever status text was set so far is
                // returned.
                Log.add_log(string.Format("Error occured:{0}",err.ToString()));
            }
            return filepath;
        }
        private void ProcessTaLog(StringBuilder logdata,ref string filepath)
        {
            BII_Transaction_Log_Ex[] logs = null;
            int numberOfLogFound = -1;
            int ret = -1;
            try
            {
                // A null array, which comes from a negative count, makes logs.Count() throw; that
                // lands in the catch with the count still negative.
                logs = command.ReadLogFromReader(ref ret, ref numberOfLogFound);
                for (int idx = 0; idx < logs.Count(); idx++)
                {
                    BII_Transaction_Log_Ex singleLog = logs[idx];
                    FormatData(singleLog, logdata);
                }
            }
            catch (Exception err)
            {
                Log.add_log(string.Format("FAILED: Getting number of transactions ({0}), Log Result: ({1})",numberOfLogFound, ret));
                Log.add_log(err.ToString());
                // This failure text is what GetTransactionLog returns when no entries could be
                // read.
                filepath = string.Format("FAILED: Getting number of transactions ({0}), Log Result: ({1})", numberOfLogFound,ret);
            }
            finally
            {
                // When logs were read, the finally replaces the text in filepath: "SUCCESS: empty"
                // for a successful read with zero entries, and otherwise a summary that embeds the
                // current filepath.
                if (logs != null)
                {
                    if(numberOfLogFound == 0 && ret == 1)
                    {
                        filepath = "SUCCESS: empty";
                    }
                    else
                    {
                        filepath = string.Format("Read Log, Number of log entries {0}, Log Result: {1} -> SUCCESS: {2}",numberOfLogFound, ret, filepath);
                    }
                    Log.add_log(string.Format("Connecting to Clock.... OK - {0} items found. Log Result: {1}", numberOfLogFound,ret));
                }
                Log.add_log(filepath);
                logs = null;
            }
        }
        private bool WriteTaLog(string filepath, StringBuilder logHeader, StringBuilder logdata)
        {
            Log.add_log(string.Format("Generating log at path. {0}", filepath));
            string data = string.Format("{0}{1}", logHeader, logdata);
            int ret = 0;
            try
            {
                // Only a WriteFile result of 1 counts as written; the device log is erased only
                // after that, and never after a failed write.
                ret = Extensions.WriteFile(filepath, data);
                if (ret == 1)
                {
                    Log.add_log(string.Format("Log write success.", filepath));
                    if (AppConfig.EraseLog)
                    {
                        Log.add_log("Erasing device log.");
                        if(Eraselog)
                            command.EraseLog();
                        Log.add_log("Log erased successfully.");
                    }
                }
                else
                    Log.add_log(string.Format("Error saving device log. Return value : {0}", ret));
            }
            catch (Exception err)
            {
                Log.add_log(string.Format("Error writing log. {0}",err.ToString()));
            }
            // If EraseLog throws after a good write, the exception is caught and logged, and the
            // method still returns true because ret is already 1.
            return ret == 1;
        }
        /// <summary>
        /// Builds one CSV line that matches the header's 13 columns. verified_valid is 1 only for
        /// entries with a positive id where status 1 comes with code 0x30 (or 0x52 when TnAmode is
        /// 1), or where code 0x38 comes with port value 137 regardless of status. Example: id 5,
        /// status 1 and code 0x30 give 1; the same entry with status 0 gives 0.
        /// </summary>
        private void FormatData(BII_Transaction_Log_Ex singleLog, StringBuilder logdata)
        {
            int verified_valid = 0;
            int status = -1;

            SetStatus(ref status, singleLog.status);

            if (singleLog.id > 0)
            {
                bool isValid = ByteEquals(singleLog.status, 1);
                bool isValidTransaction = ByteEquals(singleLog.trans_code, 0x30);
                bool isValidFailedTransaction = ByteEquals(singleLog.trans_code, 0x38);
                bool isValidTransactionFI = ByteEquals(singleLog.flag_port, 137);
                if (TnAmode == 1)
                {
                    bool isValidTnATransaction = ByteEquals(singleLog.trans_code, 0x52);
                    if ((isValidTnATransaction && isValid) || (isValidTransaction && isValid) || (isValidFailedTransaction && isValidTransactionFI))
                        verified_valid = 1;
                }
                else
                {
                    if ((isValidTransaction && isValid) || (isValidFailedTransaction && isValidTransactionFI))
                        verified_valid = 1;
                }
            }

            // Date parts are printed as plain numbers in month/day/year order and time as
            // hour:min:sec, with no zero padding.
            string log = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12}", verified_valid, string.Format("{0}/{1}/{2}", singleLog.month, singleLog.day, singleLog.year),
                                                string.Format("{0}:{1}:{2}", singleLog.hour, singleLog.min, singleLog.sec), singleLog.id, singleLog.index,
                                                status, singleLog.trans_log_data_1, singleLog.trans_log_data_2, singleLog.trans_log_data_3, singleLog.flag_port,
                                                singleLog.trans_code, singleLog.reserved_2, singleLog.reserved_1);

            if (TnAmode == 1)
            {
                string jobcostString = string.Empty;
                if (!String.IsNullOrEmpty(singleLog.ta_msg))
                {
                    // JobCost holds the first five characters of ta_msg only when it has at least
                    // five; shorter messages give an empty column. Example: "1234567" gives
                    // "12345".
                    if(singleLog.ta_msg.Length > 4)
                        jobcostString = singleLog.ta_msg.Substring(0, 5);
                }
                log = String.Format("{0},{1},{2}", log, singleLog.ta_msg, jobcostString);
            }
            logdata.AppendLine(log);
        }
        private void ProcessTaLogHeader(StringBuilder logdata)
        {
            string log = "TimeLog,Date,Time,ID,Index,Status,Data1,Data2,Data3,Port,Code,res2,res1";
            if (TnAmode == 1)
                log += ",TA_Msg,JobCost";

            logdata.AppendLine(log);
        }
        /// <summary>
        /// A status byte of 1 maps to eExportStatus.Success, and every other value maps to Failed.
        /// </summary>
        private void SetStatus(ref int status, byte reader_status)
        {
            bool isSuccess = ByteEquals(reader_status, 1);
            if (isSuccess)
            {
                status = (int)eExportStatus.Success;
            }
            else
                status = (int)eExportStatus.Failed;
        }
        private bool ByteEquals(byte value1, byte value2)
        {
            if (value1 == value2)
                return true;
            return false;
        }
    }
}
