/*
 * Wraps a remote push/pull service so one fingerprint reader can send templates and status to a
 * server and fetch template lists, IDs, biometric data, reader settings and timestamps from it.
 * Every method follows the same pattern: get a client from PushPullWebservice.GetClient using the
 * stored ReaderID, make one service call, and close the client on success. If the call throws, the
 * client is aborted and a new Exception carrying the original's text is raised. ReaderID is the
 * only state the methods share, and none of them needs another to be called first.
 */
using System;
using System.Collections.Generic;
using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
using dradavo.Desktop.FingerScanner.PPService;

namespace dradavo.Desktop.FingerScanner.BLL.PushPull
{
    /// <summary>
    /// Each public method is a thin pass-through to the service call of a similar name, adding only
    /// the close, abort and rethrow handling described above.
    /// </summary>
    public class PPCommands
    {
        /// <summary>
        /// Key passed to PushPullWebservice.GetClient in every method; the constructor sets it and
        /// nothing in this class changes it afterwards.
        /// </summary>
        private string ReaderID = null;
        public PPCommands(string readerID)
        {
            ReaderID = readerID;
        }

        /// <summary>
        /// Reads the template file from disk, wraps its identifying values in a Template, and
        /// pushes both to the server along with scannerId; it returns the service's status record.
        /// </summary>
        public PushTemplateStatusRecord PushNewTemplateToDB(uint templateId, int FingerIndex,  BioType biotype,int scannerId,string fileLocation)
        {
            byte[] file = null;
            // This read runs before the try block, so if it fails the error propagates as is: no
            // client is aborted or closed, and the exception is not rewrapped.
            file=Extensions.ConvertFromTem(fileLocation);
                
            // Only the ID, finger index and biometric type go into the Template object; the
            // template bytes travel separately as the file argument.
            Template template = new Template { TemplateId = templateId, FingerIndex = FingerIndex, BioDataType = biotype };

            Exception exception = null;
            bool success = false;
            PushTemplateStatusRecord statusRecord = null;
            
            try
            {
                // The result is assigned before success is set, so statusRecord holds a value only
                // when the call returned normally.
                statusRecord = PushPullWebservice.GetClient(ReaderID).PushTemplateToDatabase(template, file, scannerId); //Push ALL to Database
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            // success stays false only when the call threw, because the catch records any
            // Exception; in that case this branch ends by throwing.
            if (!success)
            {
                // Abort runs before the rethrow so the failed client is torn down rather than
                // closed.
                PushPullWebservice.GetClient(ReaderID).Abort();

                // The new Exception keeps only the original's ToString text as its message, so
                // callers catching a specific exception type will not see that type here.
                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            // Reached only after a successful call, because the failure branch always throws
            // first.
            PushPullWebservice.GetClient(ReaderID).Close();
            return statusRecord;
        }

        /// <summary>
        /// Sends the last template processed for this scanner to the server and returns the
        /// service's boolean result unchanged.
        /// </summary>
        public bool UpdateLastSyncDate(int scannerId, Template lastTemplate)
        {
            Exception exception = null;
            bool success = false;
            bool syncSuccess = false;

            try
            {
                syncSuccess = PushPullWebservice.GetClient(ReaderID).UpdateReaderLastSyncDate(scannerId, lastTemplate);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return syncSuccess;
        }
        /// <summary>
        /// Asks the server whether this scanner is flagged for a forced sync and returns that flag.
        /// </summary>
        public  bool GetReaderForceSync(int scannerId)
        {
            Exception exception = null;
            bool success = false;
            bool forcesync = false;

            try
            {
                forcesync = PushPullWebservice.GetClient(ReaderID).ForceSync(scannerId);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();
            return forcesync;
        }
        /// <summary>
        /// Returns whatever list the service gives for this scanner; the empty list created below
        /// is replaced on success and never returned on failure.
        /// </summary>
        public List<int> GetDirList(int scannerId)
        {
            Exception exception = null;
            bool success = false;
            List<int> listDirs = new List<int>();

            try
            {
                listDirs = PushPullWebservice.GetClient(ReaderID).GetDirIDs(scannerId);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();
            return listDirs;
        }
        /// <summary>
        /// Sends the caller's directory IDs together with the scanner and biometric type, and
        /// returns the templates the service reports for them.
        /// </summary>
        public List<Template> CheckDirStatus(List<int> dirList, int scannerId, BioType bioType)
        {
            Exception exception = null;
            bool success = false;
            List<Template> templates = new List<Template>();

            try
            {
                templates = PushPullWebservice.GetClient(ReaderID).GetDirTemplates(dirList, scannerId, bioType);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();
            return templates;
        }

        //Update the reader template counter for this finger scanner.  This will identify the count on the server with the actual scanner amount, 
        //so they are the same.
        public bool UpdateReaderTotalTemplatesOnServer(int scannerId, int templateTotal)
        {
            // Pushes the scanner's own template count to the server so that the server's counter
            // matches it; the boolean from the service is returned as is.
            Exception exception = null;
            bool success = false;
            bool updated = false;
            try
            {
                updated = PushPullWebservice.GetClient(ReaderID).UpdateReaderTemplateTotal(scannerId, templateTotal);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return updated;
        }

        /// <summary>
        /// Passes the version string through unchanged to the service's SetDsVersion for this
        /// scanner.
        /// </summary>
        public bool UpdateDsVersionOnServer(int scannerId, string version)
        {
            Exception exception = null;
            bool success = false;
            bool updated = false;

            try
            {
                updated = PushPullWebservice.GetClient(ReaderID).SetDsVersion(scannerId, version);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return updated;
        }
        //retrieve list of templates relative to provider/readers settings
        public List<Template> GetAllTemplatesFromServer(int scannerId, PushPullSyncSettings setting, ref bool isClearExisting, BioType bioType)
        {
            Exception exception = null;
            bool success = false;
            List<Template> templates = null;

            try
            {
                // isClearExisting is passed by ref, so after a successful call the caller's
                // variable holds whatever value the service call left in it.
                templates = PushPullWebservice.GetClient(ReaderID).GetAllTemplatesWithBiotype(scannerId, setting, ref isClearExisting, bioType);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return templates;
        }
        /// <summary>
        /// Returns only integer IDs, with the same by-ref isClearExisting handling as
        /// GetAllTemplatesFromServer; GetTemplateBioDatas takes such a list of int IDs with a
        /// BioType to fetch full templates.
        /// </summary>
        public List<int> GetContactBioDataIDs(int scannerId, PushPullSyncSettings setting, ref bool isClearExisting, BioType bioType)
        {
            Exception exception = null;
            bool success = false;
            List<int> templateIds = null;
          
            try
            {
                templateIds = PushPullWebservice.GetClient(ReaderID).GetTemplateIDs(scannerId, setting, ref isClearExisting, bioType);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();
          
            return templateIds;
        }

        /// <summary>
        /// Fetches templates with their biometric data for the given IDs and type; the list is
        /// passed to the service unchanged.
        /// </summary>
        public List<Template> GetTemplateBioDatas(List<int> Ids,BioType bioType)
        {
            Exception exception = null;
            bool success = false;
            List<Template> templates = null;
            try
            {
                templates = PushPullWebservice.GetClient(ReaderID).GetTemplatesBioData(Ids,
                        bioType);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();
            
            return templates;
        }

        /// <summary>
        /// The order value is handed to the service unchanged; how it affects the list is decided
        /// server-side.
        /// </summary>
        public List<string> GetReaderList(int order)
        {
            Exception exception = null;
            bool success = false;
            List<string> readers = null;

            try
            {
                readers = PushPullWebservice.GetClient(ReaderID).GetReaderList(order);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return readers;

        }

        //GetsingleRecordfromserver
        public byte[] GetSingleTemplateFromServer(uint templateId, int fingerIndex, BioType bioType, int readerId)
        {
            Exception exception = null;
            bool success = false;
            byte[] template = null;
           
            try
            {
                // The uint ID is sent as its decimal string, so 42u becomes "42". The client is
                // chosen by the ReaderID field, while the readerId parameter is what the service
                // call receives.
                template = PushPullWebservice.GetClient(ReaderID).GetTemplateByReaderId(templateId.ToString(), fingerIndex,bioType, readerId);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();
            return template;
        }

        /// <summary>
        /// Returns the templates the service lists for removal from the given reader and biometric
        /// type.
        /// </summary>
        public List<Template> GetDisableContactListFromServer(int readerId, BioType bioType)
        {
            Exception exception = null;
            bool success = false;
            List<Template> templates = null;

            try
            {
                templates = PushPullWebservice.GetClient(ReaderID).GetTemplatesToRemoveFromReaderWithBiotype(readerId, bioType);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();
            
            return templates;
        }

        /// <summary>
        /// Returns the server's ReaderUnit for this scanner, or null if the service returns none.
        /// </summary>
        public ReaderUnit GetReaderUnitFromServer(int scannerId)
        {
            Exception exception = null;
            bool success = false;
            ReaderUnit readerUnit = null;

            try
            {
                readerUnit = PushPullWebservice.GetClient(ReaderID).GetReaderUnit(scannerId);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return readerUnit;
        }

        /// <summary>
        /// The result is nullable, so a null from the service reaches the caller as is.
        /// </summary>
        public DateTime? GetReaderLastconfigdate(int scannerId)
        {
            Exception exception = null;
            bool success = false;
            DateTime? lastConfigdate = null;

            try
            {
                lastConfigdate = PushPullWebservice.GetClient(ReaderID).GetLastconfigDateReader(scannerId);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return lastConfigdate;
        }

        /// <summary>
        /// No return value; failure is reported only through the rethrown exception.
        /// </summary>
        public void UpdateLastConfigdate(int scannerId)
        {
            Exception exception = null;
            bool success = false;

            try
            {
                PushPullWebservice.GetClient(ReaderID).UpdateLastConfigdateReader(scannerId);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

        }
     
        /// <summary>
        /// Forwards the two logging flags, the status text and the scanner ID to the service's
        /// UpdateReader in that order.
        /// </summary>
        public void UpdateReaderHeartBeat(bool isLogSyncDate , bool isLogSyncSuccessDate , string logSyncStatus , int scannerId)
        {
            Exception exception = null;
            bool success = false;
            
            try
            {
                PushPullWebservice.GetClient(ReaderID).UpdateReader(isLogSyncDate, isLogSyncSuccessDate, logSyncStatus, scannerId);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();
            
        }
        /// <summary>
        /// The string.Empty start value is overwritten on success and never returned on failure, so
        /// the caller always gets the service's string.
        /// </summary>
        public string ValidateDonseedid(int reader, string donseedid)
        {
            Exception exception = null;
            bool success = false;
            string result = string.Empty;

            try
            {
                result = PushPullWebservice.GetClient(ReaderID).CrossCheck_Reader_Org_Donseedid(reader, donseedid);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return result;
        }

        /// <summary>
        /// The template ID is passed as a string, unlike GetSingleTemplateFromServer, which takes a
        /// uint and converts it.
        /// </summary>
        public EmployeeRecord GetEmpRecordFromServer(string templateid)
        {
            Exception exception = null;
            bool success = false;
            EmployeeRecord er = null;

            try
            {
                er = PushPullWebservice.GetClient(ReaderID).GetEmployeeRecord(templateid);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return er;
        }

        /// <summary>
        /// Returns either the machine's local time or the server's UTC time, depending on the flag.
        /// </summary>
        public DateTime GetUtcDateTimeStamp(bool isSyncDatetimeLocal)
        {
            Exception exception = null;
            bool success = false;
            DateTime utcTimestamp = DateTime.MinValue;

            // With the flag set, no client is created and DateTime.Now is returned at once, so
            // this path cannot throw a service error.
            if (isSyncDatetimeLocal)
            {
                return DateTime.Now;
            }
            else
            {
                try
                {
                    // Server-side UTC time; DateTime.MinValue is never returned, because a failed
                    // call throws before the return.
                    utcTimestamp = PushPullWebservice.GetClient(ReaderID).GetUtcDateTime();
                    success = true;
                }
                catch (Exception x)
                {
                    exception = x;
                }
                if (!success)
                {
                    PushPullWebservice.GetClient(ReaderID).Abort();

                    if (exception != null)
                        throw new Exception(exception.ToString());
                }
                PushPullWebservice.GetClient(ReaderID).Close();

                return utcTimestamp;
            }
        }

        /// <summary>
        /// Sends the templates listed in listDiff to be archived for the given reader and type, and
        /// returns the service's integer result, which is named a row count.
        /// </summary>
        public int SetReaderTemplatesArchiveUpdate(List<Template> listDiff, int readerId, BioType bioType)
        {
            Exception exception = null;
            bool success = false;
            int rowCount = 0;

            try
            {
                rowCount = PushPullWebservice.GetClient(ReaderID).ArchiveTemplateListFromReaderWithBiotype(listDiff, readerId, bioType);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            PushPullWebservice.GetClient(ReaderID).Close();

            return rowCount;
        }

        /// <summary>
        /// Forwards all seven values unchanged to the service's method of the same name and returns
        /// nothing.
        /// </summary>
        public void LogSupportTicket(string ticketId, string ticketType, string status, 
            DateTime statusDate, string exceptionDomain, string exceptionMessage, string exceptionDescription)
        {
            Exception exception = null;
            bool success = false;

            try
            {
                PushPullWebservice.GetClient(ReaderID).LogSupportTicket(ticketId, ticketType, status,
                    statusDate, exceptionDomain, exceptionMessage, exceptionDescription);
                success = true;
            }
            catch (Exception x)
            {
                exception = x;
            }
            if (!success)
            {
                PushPullWebservice.GetClient(ReaderID).Abort();

                if (exception != null)
                    throw new Exception(exception.ToString());
            }
            // Closes the client only when the logging call succeeded; on failure the client was
            // aborted and the wrapped exception was thrown.
            PushPullWebservice.GetClient(ReaderID).Close();
        }
    }
}
