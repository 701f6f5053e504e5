/*
 * Pulls the transaction log from a 5G reader through LogProxy5G and turns each entry into a
 * comma-separated line under a matching header. It writes the file to Outbox, erases the device
 * log when configured, and returns the path or a "FAILED:" string. While reading, it tracks users
 * updated between an administration-menu login and logout. After the file step, it moves those
 * users' exported templates to the disabled set through MoveTemplate. Instance fields carry state
 * through one GetTransactionLog call, so an instance should not be used from two calls at once.
 * Rows have 13 base columns, plus 2 when the TA mode is 1, plus 1 Photo column when the photo mode
 * is 1.
 */
namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{
    using Abstract;
    using Common;
    using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
    using General;
    using Ralsalio.ValsaRen.Maci;
    using PushPull;
    using PushPull.TemplateLogic;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Timelog;
    using static dradavo.Desktop.FingerScanner.BLL.Extension.Methods.Extensions;
    using static dradavo.Desktop.FingerScanner.BLL.General.Writelog;

    /// <summary>
    /// TimeLog 5G
    /// </summary>
    public class TimeLogBehaviour5G : IScannerTimeLog
    {
        /// <summary>
        /// Stays -1 until GetTransactionLog copies the reader's modes. Only the value 1 adds
        /// columns in the header and every row.
        /// </summary>
        private int logsetting = -1;
        private int photosetting = -1;
        private ScannerObject currentReader = null;
        private List<LogEvents> logs = new List<LogEvents>();
        /// <summary>
        /// Holds user id strings with no duplicates, filled by ProcessUserChanges and always
        /// emptied by ProcessModifiedUsers.
        /// </summary>
        private List<string> modifiedUsers = new List<string>();
        /// <summary>
        /// True while inside an administration-menu session in the log being read; only then are
        /// UpdateUsers entries recorded.
        /// </summary>
        private bool isUserModified = false;
        private bool isLogOutFound = false;

        public string GetTransactionLog(ScannerObject scanner)
        {
            logsetting = scanner.TaModeInt;
            photosetting = scanner.PhotoAttendance.PhotoAttendanceModeInt;
            currentReader = scanner;
            Criteria c = new Criteria();
            // A fixed start date and today as the end, so every call retrieves the reader's whole
            // log within that range.
            c.SetDateFrom("2016-01-01");
            // Each timestamp part is zero-padded, so month 3 becomes "03". Names are unique per
            // reader per second.
            string filepath = Paths.Outbox() + string.Format("{0}_syrovexlog_{1:D4}{2:D2}{3:D2}{4:D2}{5:D2}{6:D2}.dat", scanner.ScannerIDString, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            try
            {
                StringBuilder logHeader = new StringBuilder();
                StringBuilder logdata = new StringBuilder();
                // The header is built before retrieval so its columns match the mode settings
                // FormatData uses.
                ProcessTaLogHeader(logHeader);
                c.SetDateTo(DateTime.Today.Date.ToString("yyyy/MM/dd"));
                StringVector fields = scanner.LogProxy5G.GetAvailableLogFields();
                LogInterpreter li = scanner.LogProxy5G.RetrieveLogs(c, fields);
                LogIterator logIterator = li.Iterator();
                ProcessTaLog(logIterator, logdata);
                // An empty log still produces one placeholder row, so the file always has data
                // under the header.
                if (logdata.Length == 0) ProcessEmptyTaLog(logdata);
                // filepath is passed by ref because WriteTaLog swaps in a "FAILED:" text when
                // writing fails.
                WriteTaLog(ref filepath, logHeader, logdata, scanner.LogProxy5G);
            }
            catch (Exception e)
            {
                // A failure here skips WriteTaLog, so the device log is not erased.
                Log.add_log(e.ToString());
                //if log failed, then don't erase log and copy to server.
                filepath = "FAILED: Getting transaction log";
            }
            // Runs even after a failure, using whatever users were collected before it.
            if (modifiedUsers.Count > 0) ProcessModifiedUsers();
            return filepath;
        }

        private void ProcessEmptyTaLog(StringBuilder logData)
        {
            string _logdata = string.Empty;
            // Fixed placeholder values with the current date and time, laid out in the same 13
            // columns as the header.
            _logdata = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12}", 0, DateTime.Now.ToString("MM/dd/yyyy"), DateTime.Now.ToString("HH:mm:ss"), 0, 0, 1, 0, 0, 0, 0,
                8, 0, 0);
            // The optional columns are appended in header order: TA first, then Photo.
            if (logsetting == 1)
                _logdata = string.Format("{0},{1},{2}", _logdata, 0, 0);
            if (photosetting == 1)
                _logdata = string.Format("{0},{1}", _logdata, "");
            logData.AppendLine(_logdata);
        }
     
        /// <summary>
        /// Write transaction log.
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="logdata"></param>
        private void WriteTaLog(ref string filepath, StringBuilder logHeader, StringBuilder logdata, ILogProxy logProxy)
        {
            Log.add_log(string.Format("Generating log at path. {0}", filepath));
            string newlog = string.Format("{0}{1}", logHeader, logdata);
            try
            {
                // WriteFile must return 1 for success; any other value is logged and turned into a
                // failure path.
                int result = filepath.WriteFile(newlog);
                if (result == 1)
                {
                    Log.add_log(string.Format("Log write success.", filepath));
                    // The device log is erased only after the file was written, so records are not
                    // lost when saving fails.
                    if (AppConfig.EraseLog)
                    {
                        Log.add_log("Erasing device log successfully.");
                        logProxy.EraseLog();
                    }
                }
                else
                {
                    filepath = "FAILED: Getting log from reader";
                    Log.add_log(string.Format("Error saving device log. Return value : {0}", result));
                }
            }
            catch (Exception e)
            {
                // Either failure branch replaces the path with a "FAILED:" string, which is also
                // what GetTransactionLog returns.
                filepath = "FAILED: Getting log from reader";
                Log.add_log(string.Format("Error writing log. {0}", e.ToString()));
            }
        }   

        /// <summary>
        /// Process ta log.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="logdata"></param>
        private void ProcessTaLog(LogIterator logIterator, StringBuilder logdata)
        {
            try
            {
                while (logIterator.HasNext())
                {
                    // Every entry must be an Ma5gTransactionLogEntry. Otherwise the cast throws,
                    // which is logged and rethrown to GetTransactionLog.
                    Ma5gTransactionLogEntry logEntry = (Ma5gTransactionLogEntry)logIterator.Next();
                    // Each entry is written to the CSV before its user changes are tracked, so
                    // every entry gets a row.
                    FormatData(logEntry, logdata);
                    ProcessUserChanges(logEntry);
                }
            }
            catch(Exception e)
            {
                Log.add_log("Error: " + e.ToString());
                throw;
            }
            finally
            {
                // When no logout appeared anywhere in the log, collected users are dropped. When
                // any logout was seen, all collected users are kept and the flags are reset.
                if(!isLogOutFound && modifiedUsers.Count > 0)
                {
                    modifiedUsers.Clear();
                }
                else
                {
                    isUserModified = false;
                    isLogOutFound = false;
                }
            }
        }


        /// <summary>
        /// Process user changes and track the modified users.
        /// </summary>
        /// <param name="l">Transaction log entry from reader.</param>
        public void ProcessUserChanges(Ma5gTransactionLogEntry l)
        {            
            string userid = l.GetUserId();
            bool isUseridNull = string.IsNullOrEmpty(userid);
            // Failed entries and entries without a user id are ignored, including logins and
            // logouts.
            if (l.GetActionStatus() != OperationLogStatus.Success || isUseridNull)
                return;
            switch (l.GetAction())
            {
                // Login starts tracking, UpdateUsers records the id once, and logout stops
                // tracking. For login, update 12, update 12, logout, the list ends as ["12"].
                case LogAction.AdministrationMenuLogIn:
                    isUserModified = true;
                    break;
                case LogAction.UpdateUsers:
                    if (isUserModified && !modifiedUsers.Contains(userid))
                        modifiedUsers.Add(userid);
                    break;
                case LogAction.AdministrationMenuLogOut:
                    isUserModified = false;
                    isLogOutFound = true;
                    break;
            }
        }

        public void ProcessModifiedUsers()
        {
            // This Scanner5G instance is used only to get the biodata format and type for the
            // template lookup and move.
            Scanner _scanner = new Scanner5G();
            try
            {
                foreach (string mu in modifiedUsers)
                {
                    //Convert string id
                    uint templateId = Convert.ToUInt32(mu);                  
                    //Get Indexes of template.
                    PPService.Template t = new PPService.Template { TemplateId = templateId };
                    // Finds this user's exported template files in the reader's export folder;
                    // with none found, the user is skipped with a log line.
                    List<PPService.Template> fileTemplates = PushPull.TemplateLogic.FolderTemplate.GetFolderTemplateList(Paths.Export(currentReader.ScannerIDString), _scanner.GetBiodataFormat(), _scanner.GetBiodataType(), t);
                    if (fileTemplates.Count == 0)
                    {
                        Log.add_log(string.Format("Finger print templates indexes not found for {0}.", t.TemplateId));
                        continue;
                    }
                    MoveTemplate mvdir = new MoveTemplate();
                    mvdir.ExportToDisabled(fileTemplates, currentReader.ScannerIDString, _scanner.GetBiodataFormat());
                }
            }
            catch (Exception ex)
            {
                Log.add_log_basic("[TimelogBehviour5G][ProcessModifiedUsers]", ex);
            }
            finally
            {
                // Always emptied, so the next GetTransactionLog starts with no carried-over users.
                modifiedUsers.Clear();
            }
            
        }

        /// <summary>
        /// Format log data to comma delimited file.
        /// </summary>
        /// <param name="logEntry"></param>
        /// <param name="logdata"></param>
        private void FormatData(Ma5gTransactionLogEntry logEntry, StringBuilder logdata)
        {
            string newLogData = string.Empty;
            int verifyType = 0;
            string res2 = "0";
            string userId = "0";
            bool isSuccess = logEntry.GetActionStatus() == OperationLogStatus.Success;
            // Only a successful UserAuthentication gets 1 in the first column; everything else
            // gets 0.
            if (isSuccess && logEntry.GetAction() == LogAction.UserAuthentication)
                verifyType = 1;
            // With a user id present, res2 is "250" and the id is used; without one, both columns
            // are "0".
            if (!string.IsNullOrEmpty(logEntry.GetUserId()))
            {
                res2 = "250";
                userId = logEntry.GetUserId();
            }
            // The Code column is the action's enum value plus 100. Dates that do not parse leave
            // the date and time fields empty.
            newLogData = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12}", verifyType, GetDate(logEntry.GetDate()), GetTime(logEntry.GetDate()),
                userId, logEntry.GetMatchBiometricId(), (int)logEntry.GetActionStatus(), logEntry.GetMatchingScore(), 0, 0, 0,
                (int)logEntry.GetAction() + 100, res2, 0);
            if (logsetting == 1)
                newLogData = string.Format("{0},{1},{2}", newLogData, logEntry.GetPressedKey().GetString(), 0);
            if (photosetting == 1)
                newLogData = string.Format("{0},{1}", newLogData, logEntry.GetPicture().Count > 0 ? ImageToString(HelperFunc.ByteVectorToByteArray(logEntry.GetPicture())) : "");
            logdata.AppendLine(newLogData);
        }

        private string ImageToString(byte[] imageByteArray)
        {
            string base64String = "";
            try
            {
                base64String = Convert.ToBase64String(imageByteArray);
            }
            catch (Exception ex)
            {
                Log.add_log(ex.Message);
            }
            finally
            {
            }
            return base64String;
        }

        /// <summary>
        /// Get time from date format(yyyyMMddTHHmmss).
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private string GetTime(string dt)
        {
            DateTime result;
            // The input must match yyyyMMddTHHmmss exactly, with a literal T; anything else gives
            // an empty string.
            bool isParsed = DateTime.TryParseExact(dt, "yyyyMMddTHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result);
            if (isParsed)
                return result.ToString("HH:mm:ss");
            return string.Empty;
        }

        /// <summary>
        /// Get date from date format(yyyyMMddTHHmmss).
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private string GetDate(string dt)
        {
            DateTime result;
            bool isParsed = DateTime.TryParseExact(dt, "yyyyMMddTHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result);
            if (isParsed)
                return result.ToString("MM/dd/yyyy");
            return string.Empty;
        }

        /// <summary>
        /// Get DateTime from date format(yyyyMMddTHHmmss).
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private DateTime GetDateTime(string dt)
        {
            DateTime result;
            bool isParsed = DateTime.TryParseExact(dt, "yyyyMMddTHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result);
            if (isParsed)
                return result;
            // DateTime.MinValue is returned when the text does not parse.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Get ta log header.
        /// </summary>
        /// <param name="logdata"></param>
        private void ProcessTaLogHeader(StringBuilder logdata)
        {
            string _logdata = string.Empty;
            // 13 base columns; the two appends below add TA_Msg,JobCost and Photo in the same
            // order FormatData writes them.
            _logdata = "TimeLog,Date,Time,ID,Index,Status,Data1,Data2,Data3,Port,Code,res2,res1";
            if (logsetting == 1)
                _logdata += ",TA_Msg,JobCost";
            if (photosetting == 1)
                _logdata += ",Photo";
            logdata.AppendLine(_logdata);
        }
    }
}
