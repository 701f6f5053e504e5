/*
 * Pushes reader configuration to one scanner and exchanges status with the server through a
 * PPCommands client keyed by the scanner's ID string. Unit is static, so the last ReaderUnit built
 * or fetched is shared by every instance; ReaderSyncFrequency reads its PushPullSyncFreqMinutes as
 * the sync interval. Methods that talk to the device catch exceptions and write them to Writelog
 * instead of throwing. Where a connection is opened, CloseConnection runs in a finally block.
 */
using System;
using dradavo.Desktop.FingerScanner.PPService;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
using dradavo.Desktop.FingerScanner.Configuration;

namespace dradavo.Desktop.FingerScanner.BLL.General
{
    /// <summary>
    /// Reader Data.
    /// </summary>
    public class ReaderData
    {
        /// <summary>
        /// Shared across all instances and replaced by both the constructor and GetReaderData, so
        /// constructing a second ReaderData resets the value the first one fetched.
        /// </summary>
        public static ReaderUnit Unit { get; set; }
        private PPCommands pp = null;
        private Abstract.Scanner ScannerActions = null;

        public ReaderData(Abstract.Scanner scanner)
        {
            // scanner.currentReader must already be set, since the server client is built from its
            // ScannerIDString.
            pp = new PPCommands(scanner.currentReader.ScannerIDString);
            ScannerActions = scanner;
            // With 0 minutes, ReaderSyncFrequency.IsPushPullRun returns true once more than one
            // whole second has passed, until real data is fetched.
            Unit = new ReaderUnit {UnitID = string.Empty, PushPullSyncFreqMinutes = 0};
        }

        /// <summary>
        /// Get reader data from server.
        /// Push pull sync frequency.
        /// </summary>
        /// <returns>Reader unit.</returns>
        public ReaderUnit GetReaderData()
        {
            // The server may return null; the reader name is then left unchanged and null is
            // stored in the shared Unit and returned.
            Unit = pp.GetReaderUnitFromServer(ScannerActions.currentReader.ScannerIDInteger);
            if (Unit != null)
                ScannerActions.currentReader.ReaderName = Unit.UnitID;
            return Unit;
        }

        /// <summary>
        /// Sync device clock datetime with server clock datetime.
        /// </summary>
        public void SyncDeviceDatetimeWithServer()
        {
            Writelog.Log.add_log("Synchronise reader clock with server");
            try
            {
                // DateTime.MinValue from the server call means there is no usable time, and the
                // device is not touched.
                DateTime utc_dtimeStamp = pp.GetUtcDateTimeStamp(AppConfig.IsSyncClockDatetimeWithLocalPC);
                // Clears cached time-zone data so the ToLocalTime calls below use the machine's
                // current zone rules.
                TimeZoneInfo.ClearCachedData();
                if (utc_dtimeStamp != DateTime.MinValue)
                {
                    Writelog.Log.add_log("Setting device date time to " + utc_dtimeStamp.ToLocalTime().ToString());
                    // The connection is opened only when the timestamp is valid, but
                    // CloseConnection still runs in finally on every path.
                    ScannerActions.OpenConnection();
                    ScannerActions.SetTimeDate(utc_dtimeStamp.ToLocalTime());
                    Writelog.Log.add_log("Device date time setup complete.");
                }
                else
                {
                    Writelog.Log.add_log("Device date time is not valid.");
                }
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log("Get display text error: " + ex.ToString());
            }
            finally
            {
                ScannerActions.CloseConnection();
            }
        }

        /// <summary>
        /// Get reader data displays in the terminal.
        /// </summary>
        /// <returns>Data that was displayed in screen.</returns>
        public string GetDisplayText()
        {
            //Show reader target id
            string _unitId = ScannerActions.currentReader.GetUnitId();
            string data = string.Empty;  
            int _templateCount = 0;
            try
            {
                // If opening or counting fails, _templateCount stays 0 and the server total is not
                // updated. The text below is still built and shows 0 templates.
                ScannerActions.OpenConnection();
                _templateCount = ScannerActions.GetReaderTemplateCount();
                // The count is sent to the server every time the display text is built, not only
                // when it changes.
                UpdateReaderServerTotal(_templateCount);
            }
            catch(Exception ex)
            {
                Writelog.Log.add_log_basic("[GetDisplayText]", ex);
            }
            finally
            {
                ScannerActions.CloseConnection();
            }
            // IsConnectionLive is read after the connection was closed. The two formats differ
            // only in "Connected" versus "Not Connected".
            if(ScannerActions.currentReader.IsConnectionLive)
                data = string.Format("Unit = {0} \r\nID = {1}\r\nTemplates = {2}\r\nConnected - {3}\r\nTA Mode (F1, F2 Keys) - {4}", _unitId, ScannerActions.currentReader.ScannerIDString, _templateCount, ScannerActions.currentReader.IpAddress, ScannerActions.currentReader.TaModeString);
            else
                data = string.Format("Unit = {0} \r\nID = {1}\r\nTemplates = {2}\r\nNot Connected - {3}\r\nTA Mode (F1, F2 Keys) - {4}", _unitId, ScannerActions.currentReader.ScannerIDString, _templateCount, ScannerActions.currentReader.IpAddress, ScannerActions.currentReader.TaModeString);
            return data;
        }

        /// <summary>
        /// Get data text showing connecting to device ip.
        /// </summary>
        /// <returns></returns>
        public string GetDisplayTextConnecting()
        {
            // Unit can be null after a failed GetReaderData, or hold the empty UnitID set by the
            // constructor. In both cases the scanner ID string is shown in its place.
            var _unitId = Unit?.UnitID;
            string data = string.Empty;

            if (!string.IsNullOrEmpty(_unitId))
            {
                data = string.Format("Unit = {0}\r\nConnecting {1}", _unitId, ScannerActions.currentReader.IpAddress);                
            }
            else
            {
                data = string.Format("Unit = {0}\r\nConnecting {1}", ScannerActions.currentReader.ScannerIDString, ScannerActions.currentReader.IpAddress);
            }

            return data;
        }

        /// <summary>
        /// Update reader device total templates on server.
        /// </summary>
        /// <param name="totaltemplate"></param>
        public void UpdateReaderServerTotal(int totaltemplate)
        {
            pp.UpdateReaderTotalTemplatesOnServer(ScannerActions.currentReader.ScannerIDInteger, totaltemplate);
        }


        /// <summary>
        /// Set Time attendence modes configuration.
        /// </summary>
        public void SetTimeAttendanceConfig()
        {
            // The "OK" line at the end is written even when SetTimeAttendence threw, so it follows
            // the error entry in the log.
            Writelog.Log.add_log("Setting up TA mode " + ScannerActions.currentReader.TaModeInt.ToString());
            try
            {
                ScannerActions.SetTimeAttendence();
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log_basic("Error occured:", ex);
            }
            Writelog.Log.add_log("Setup TA mode...OK");
        }

        /// <summary>
        /// Set photo attendance configurations.
        /// </summary>
        public void SetPhotoAttendanceConfig()
        {
            int ret = 0;
            // "None" means photo attendance is not configured, and nothing is sent to the device.
            if (ScannerActions.currentReader.PhotoAttendance.PhotoAttendanceModeString != "None")
            {
                try
                {
                    Writelog.Log.add_log("Checking photo attendance");                    
                    // A return of -1 means the scanner rejected the key. Face detection is sent
                    // only when the photo policy was accepted, and its own return value is not
                    // checked.
                    ret = ScannerActions.SetDefaultConfigurations(AppconfigKeys.FaceDetection.UserPhotoPolicy, ScannerActions.currentReader.PhotoAttendance.UserPhotoPolicy);
                    if (ret == -1)
                        Writelog.Log.add_log("Please make sure configuration is supported by the scanner id " + ScannerActions.currentReader.ScannerIDString);
                    else
                        ScannerActions.SetDefaultConfigurations(AppconfigKeys.FaceDetection.TerminalPhotoDetection, ScannerActions.currentReader.PhotoAttendance.FaceDetectionValue);

                }
                catch(Exception ex)
                {
                    Writelog.Log.add_log_basic("Error occured:", ex);
                }                
            }
        }

        /// <summary>
        /// Set biometric setting configuration.
        /// </summary>
        public void SetBiometricConfigs()
        {
            try
            {
                Writelog.Log.add_log("Checking biometric configurations");                
                int ret = 0;
                // Each of the three settings is handled on its own: "None" logs "Not Supported",
                // and a -1 return logs a support warning but does not stop the next setting. An
                // exception skips any setting still left.
                if (ScannerActions.currentReader.AQthreshold != "None")
                {                    
                    ret = ScannerActions.SetDefaultConfigurations(AppconfigKeys.AQthreshold, ScannerActions.currentReader.AQthreshold);
                    if (ret == -1)
                        Writelog.Log.add_log("Please make sure configuration is supported by the scanner id " + ScannerActions.currentReader.ScannerIDString);
                    else
                    {
                        Writelog.Log.add_log("Set aquisition threshold...OK");
                    }
                }
                else
                {
                    Writelog.Log.add_log("Set aquisition threshold...Not Supported");
                }

                if (ScannerActions.currentReader.GSthreshold != "None")
                {
                    ret = ScannerActions.SetDefaultConfigurations(AppconfigKeys.GSthreshold, ScannerActions.currentReader.GSthreshold);
                    if (ret == -1)
                        Writelog.Log.add_log("Please make sure configuration is supported by the scanner id " + ScannerActions.currentReader.ScannerIDString);
                    else
                    {
                        Writelog.Log.add_log("Set security threshold...OK");
                    }
                }
                else
                {
                    Writelog.Log.add_log("Set security threshold...Not Supported");
                }

                if(ScannerActions.currentReader.BioMatchingStrategy != "None")
                {                    
                    ret = ScannerActions.SetDefaultConfigurations(AppconfigKeys.BioMatchingAttempts, ScannerActions.currentReader.BioMatchingStrategy);
                    if (ret == -1)
                        Writelog.Log.add_log("Please make sure configuration is supported by the scanner id " + ScannerActions.currentReader.ScannerIDString);
                    else
                    {
                        Writelog.Log.add_log("Set biometric matching strategy...OK");
                    }
                }
                else
                {
                    Writelog.Log.add_log("Set biometric matching strategy...Not Supported");
                }
            }
            catch(Exception ex)
            {
                Writelog.Log.add_log_basic("Error occured:", ex);
            }
        }

        /// <summary>
        /// Set admin pin.
        /// </summary>
        public void SetAdminPin()
        {
            try
            {
                Writelog.Log.add_log("Checking admin pin");
                // With "None" no pin is written and nothing further is logged.
                if (ScannerActions.currentReader.AdminPin != "None")
                {
                    ScannerActions.SetDevicePassword();
                    Writelog.Log.add_log("Set admin pin...OK");
                }
            }
            catch (Exception ex)
            {
                // Unlike the other setters, this logs the full exception text through add_log
                // instead of add_log_basic.
                Writelog.Log.add_log(string.Format("Error: {0}", ex.ToString()));
            }
        }       
    }
}
