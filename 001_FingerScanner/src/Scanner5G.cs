/*
 * Drives a 5G fingerprint reader through an MA5GCommand held in a field, which OpenConnection
 * creates on demand and which is set back to null whenever the reader's connection is not live.
 * Template sync works on per-reader folders of files named by template ID and finger index:
 * StoreExportTemplateToReader reads finger files from the export folder, gets each user's name
 * from supplied server templates or from the server, builds device records and pushes them with
 * SaveUserListToReader, which sends either in one call or in batches sized by AppConfig. When the
 * reader model is "Mock", the device database proxy is skipped and AddUsers copies export files
 * into the reader folder instead. Removal either wipes the reader while keeping excluded users, or
 * deletes chosen IDs and trims the caller's reader list to match.
 */
using dradavo.Desktop.FingerScanner;
using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using dradavo.Desktop.FingerScanner.Configuration;
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using dradavo.Desktop.FingerScanner.PPService;
using Ralsalio.ValsaRen.Maci;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

//==============================================================================
/// <summary>
/// Description: Scanner class to manage Scanner 5G operations
/// </summary>
//==============================================================================
public class Scanner5G : Scanner
{
    //========================================
    //Private Variables
    //========================================
    MA5GCommand command = null;

    //========================================
    //Public Functions                        
    //========================================
    public Scanner5G()
    {
        // Installs the 5G time-log behaviour on the base Scanner when the object is built.
        SetTimeLogBehaviour(new TimeLogBehaviour5G());
    }

    public override void OpenConnection()
    {
        // A command that already exists is reused without checking the connection again;
        // ClearCommand sets it to null so that the next call reconnects.
        if (command == null)
            Connect();
    }
    
    public override void ClearCommand()
    {
        // After this, OpenConnection builds and connects a new command on its next call.
        command = null;
    }

    //========================================
    //Private Functions                        
    //========================================
    private void Connect()
    {
        // The command is built for currentReader and connected. If the reader does not report a
        // live connection afterwards, the field goes back to null, so a later OpenConnection tries
        // again from the start.
        command = new MA5GCommand(currentReader);
        command.EstablishConnection();

        if (!currentReader.IsConnectionLive)
            command = null;

    }

    /// <summary>
    /// Switches to another reader and builds a command without calling EstablishConnection. The
    /// command is kept only if that reader already reports a live connection.
    /// </summary>
    public void SetCommand(ScannerObject scanner)
    {
        currentReader = scanner;
        command = new MA5GCommand(currentReader);

        if (!currentReader.IsConnectionLive)
            command = null;
    }

    //========================================
    //Override Functions                        
    //========================================
    #region Override Functions

    public override List<Template> GetTemplateIdListFromReader()
    {
        // Connects on demand before asking the reader for its template IDs.
        OpenConnection();
        return command.GetTemplateIdList();    
    }

    public override string GetErrorMessage(int errorCode)
    {
        // No error text is mapped for 5G error codes, so the result is always null.
        return null;
    }

    public override void RemoveReaderTemplate(List<Template> templateToRemoveList, List<Template> readerList, bool clearAllReaderTemp)
    {

        // Full wipe: excluded users are read from the reader before ClearReader and written back
        // afterwards, so they survive the wipe. readerList is emptied to match the cleared device.
        if (clearAllReaderTemp)
        {
            var userList = new RecordSet();
            TemplateExclusion.GetList();
            Writelog.Log.add_log("Retrieve excluded");
            //loop each id to know valid fp and preserve it
            foreach (var tempid in TemplateExclusion.List)
            {
                // Only excluded IDs that the reader actually holds produce a record; IDs that are
                // absent are skipped.
                var record = command.FindUserExcluded(tempid.ToString());
                if (record != null)
                    userList.Add(record); 
            }
            
            Writelog.Log.add_log("Clear All");
            command.ClearReader();
            readerList.Clear();
            Writelog.Log.add_log("Clear reader...OK");
            Writelog.Log.add_log("Store exclusion list to reader");
            // SaveUserListToReader also returns false for an empty set, so the error is logged
            // only when there were users to restore.
            if (!SaveUserListToReader(userList) && userList.Count() != 0)
                Writelog.Log.add_log(string.Format("Error: store exclusion list to {0}", currentReader.ScannerIDString));

        }
        else
        {
            //remove duplicate templates
            templateToRemoveList = templateToRemoveList.GroupBy(tem => tem.TemplateId).Select(tem => tem.First()).ToList();

            // After the GroupBy above, each template ID appears once. For example, entries for ID
            // 7 finger 1 and ID 7 finger 2 collapse to a single ID 7, so the reader gets one
            // removal per user.
            var templateIdList = new StringVector();
            Writelog.Log.add_log(string.Format("Remove {0} templates", templateToRemoveList.Count));
            // The count is logged before this return, so a request to remove nothing still appears
            // in the log.
            if (templateToRemoveList.Count == 0)
                return;

            foreach (Template template in templateToRemoveList)
            {
                templateIdList.Add(template.TemplateId.ToString());
                Writelog.Log.add_log(template.TemplateId.ToString());
            }

            // All IDs are sent in one call, and only a result of 1 counts as success.
            var removeResult = command.RemoveTemplateFromReader(templateIdList);

            // On success, every readerList entry with a removed ID is dropped, whatever its finger
            // index. On any other result, readerList is left as it was.
            if (removeResult == 1)
            {
                //Remove from the existing list
                if (templateToRemoveList != null)
                    Array.ForEach(templateToRemoveList.ToArray(), (templateToDelete) =>
                        {
                            //reader List = templateToDelete group by template id
                            readerList.RemoveAll(readerTemplate => readerTemplate.TemplateId == templateToDelete.TemplateId);
                        });
            }
            else
            {
                Writelog.Log.add_log(string.Format("Error: remove template from {0}", currentReader.ScannerIDString));
            }
        }
    }

    public override List<UserTemplate> GetTemplateIndexesById(uint templateid)
    {
        OpenConnection();
        return command.GetTemplateIndexesById(templateid);
    }

    public override int GetReaderTemplateCount()
    {
        // Asks the device for its user count; SaveUserListToReader uses this in its closing log
        // line.
        return command.TotalUsers();
    }

    public override string GetBiodataFormat()
    {
        //Bio data format of 5G is .pkilte
        return ".pklite";
    }

    public override BioType GetBiodataType()
    {
        return BioType.MaSigmaFPTemplate;
    }

    public override void StoreExportTemplateToReader(StoreTemplateLists data)
    {
        // serverList keeps one entry per template ID. The full ExportFolderList is still searched
        // below to collect every finger file for that ID.
        var serverList = data.ExportFolderList.
            GroupBy(tem => tem.TemplateId).
            Select(tem => tem.First()).ToList();

        Writelog.Log.add_log("Building user list for total=" + serverList.Count);
        var userList = new RecordSet();
        var templatelist = new List<Template>();
        int i = 0;
        foreach (var exporttemplate in serverList)
        {
            // IDs already on the reader are skipped, so only new users are pushed.
            if (data.ReaderTemplateList.Exists(readerTemplate => readerTemplate.TemplateId == exporttemplate.TemplateId))
                continue;

            var exporttemplatefp = data.ExportFolderList.FindAll(eachTempalte => eachTempalte.TemplateId == exporttemplate.TemplateId);

            // exporttemplatefp always holds at least the entry that produced this ID, so this
            // branch means exactly one finger file. For example, if only 12_1.pklite exists for ID
            // 12, that file goes to the failed folder and the user is not enrolled.
            if (exporttemplatefp.Count <= 1)
            {
                Writelog.Log.add_log("Finger print missing");
                foreach (var fp in exporttemplatefp)
                    Writelog.Log.add_log(string.Format("available template {0}_{1}.", fp.TemplateId, fp.FingerIndex));

                var moveTemplate = new MoveTemplate();
                moveTemplate.ExportToFailed(exporttemplatefp, currentReader.ScannerIDString, GetBiodataFormat());
                continue;
            }

            EmployeeRecord enrolee = null;
            try
            {
                // With CBD server templates supplied, only the first and last name are taken from
                // the matching server template. If there is no match, enrolee stays null and the
                // user is skipped below. Without CBD templates, the record is fetched from the
                // server.
                if (data.IsServerTemplateCBD && data.ServerTemplates != null && data.ServerTemplates.Count > 0)
                {
                    var cbdtemplate = data.ServerTemplates.Find(c => c.TemplateId == exporttemplate.TemplateId);
                    if (cbdtemplate != null)
                    {
                        enrolee = new EmployeeRecord { FirstName = cbdtemplate.FirstName, LastName = cbdtemplate.LastName };
                    }
                }
                else
                    enrolee = data.PPCommand.GetEmpRecordFromServer(exporttemplate.TemplateId.ToString());
            }
            catch (Exception)
            {
                // Any lookup failure aborts the whole store: the records gathered so far are never
                // sent to the reader.
                SyncStatus.Update("ServiceNotFoundException");
                throw new Exception("GetEmpRecordFromServer");
            }

            BasicFPList basicFpList = null;
            // A user with no employee record is skipped; the files stay where they are.
            if (enrolee == null)
            {
                Writelog.Log.add_log(string.Format("Employee {0} record not found in wms.", exporttemplate.TemplateId));
                continue;
            }
            else
            {
                Writelog.Log.add_log(exporttemplate.TemplateId.ToString(), false);
                // An empty list means the first finger file could not be loaded, and the user is
                // skipped.
                basicFpList = Getfp(exporttemplatefp);
                if (basicFpList.FpList.Count == 0)
                {
                    Writelog.Log.add_log(string.Format("Error de-serialize template {0} ", exporttemplatefp[0].TemplateId));
                    continue;
                }
            }

            // The record is appended to userList only. Nothing reaches the device until the single
            // save after the loop.
            command.BuildUserRecordList(basicFpList, enrolee, exporttemplate.TemplateId.ToString(), userList);
            // The finger files and the template are added only for a user queued here, so the
            // rollback below works on both and leaves skipped employees alone.
            templatelist.AddRange(exporttemplatefp);
            templatelist.Add(exporttemplate);
            // The static flag is raised as soon as any user is queued.
            PerformPushPull.IsReaderTemplateNeedUpdateWms = true;
            i++;
            // Reports the running count of queued users; the call after the loop with true reports
            // the final count.
            Extensions.UpdateUI(i, false);
        }
        Extensions.UpdateUI(i, true);
        // If the single save fails, the files of every queued user are found in the export folder,
        // moved to the disabled folder and removed from the reader and from
        // data.ReaderTemplateList.
        var success = SaveUserListToReader(userList);
        if (!success)
        {
            foreach (var gatheredTemplate in templatelist)
            {
                var userFolderTemplates = FolderTemplate.GetFolderTemplateList(Paths.Export(currentReader.ScannerIDString), GetBiodataFormat(), GetBiodataType(), gatheredTemplate);
                var moveTemplate = new MoveTemplate();
                moveTemplate.ExportToDisabled(userFolderTemplates, currentReader.ScannerIDString, GetBiodataFormat());
                RemoveReaderTemplate(userFolderTemplates, data.ReaderTemplateList, false);
            }
        }
        Writelog.Log.add_log(string.Format("{0} in export folder", data.ExportFolderList.Count));
    }

    public bool SaveUserListToReader(RecordSet userList)
    {
        // status starts as an empty set, so getStatusValues and the closing log have a value even
        // when nothing was sent.
        StatusSet status = new StatusSet();
        bool isUpdateSuccess = false;
        bool isValid = IsProxyValid();
        
        try
        {
            Writelog.Log.add_log("Saving users to reader");
            // Returns true only when the proxy is valid, the list is not empty, and the most
            // recent AddUsers call reported success or partial failure. An empty list or an
            // invalid proxy returns false without sending anything.
            if (isValid && userList.Count() != 0)
            {
                // A batch size of 0 sends the whole set in one AddUsers call.
                if (AppConfig.AddUsersSigmaBatch == 0)
                {
                    status = AddUsers(userList);
                    if ((status.GetGlobalStatus() == StatusValue.IDC_STATUS_SUCCESS) || (status.GetGlobalStatus() == StatusValue.IDC_STATUS_PART_FALIED))
                        isUpdateSuccess = true;
                }
                else
                {
                    int totalCurrentData = 0;
                    int totalSaveData = 0;
                    RecordSetIterator enrollmentRecords = userList.Iterator();
                    var batchRecord = new RecordSet();

                    // Example with a batch size of 100 and 250 records: two batches of 100 are
                    // sent inside the loop and logged as 100 and 200 saved, then the remaining 50
                    // are sent after the loop and the total is logged as 250.
                    while (enrollmentRecords.HasNext())
                    {
                        batchRecord.Add(enrollmentRecords.Next());
                        totalCurrentData++;
                        
                        if (totalCurrentData == AppConfig.AddUsersSigmaBatch)
                        {
                            status = AddUsers(batchRecord);
                            if ((status.GetGlobalStatus() == StatusValue.IDC_STATUS_SUCCESS) || (status.GetGlobalStatus() == StatusValue.IDC_STATUS_PART_FALIED))
                            {
                                isUpdateSuccess = true;
                                batchRecord.Clear();
                                totalSaveData += totalCurrentData;
                                Writelog.Log.add_log(string.Format("{0} saved", totalSaveData));
                                totalCurrentData = 0;
                            }
                            else
                            {
                                // A failed batch stops the loop. Batches sent earlier stay on the
                                // device. totalCurrentData still equals the batch size here, so
                                // the remainder step below is skipped and false is returned.
                                Writelog.Log.add_log(string.Format("Error occured: Total records {0} saved to device. Database proxy valid {1} - {2} - ", totalCurrentData, isValid, status.GetGlobalStatus()));
                                isUpdateSuccess = false;
                                break;
                            }
                        }
                    }

                    // Sends the records that did not fill a whole batch, and its status decides
                    // the result.
                    if (totalCurrentData < AppConfig.AddUsersSigmaBatch && totalCurrentData >0)
                    {
                        status = AddUsers(batchRecord);
                        if ((status.GetGlobalStatus() == StatusValue.IDC_STATUS_SUCCESS) || (status.GetGlobalStatus() == StatusValue.IDC_STATUS_PART_FALIED))
                            isUpdateSuccess = true;
                        else
                            isUpdateSuccess = false;

                        totalSaveData += totalCurrentData;
                        Writelog.Log.add_log(string.Format("Total records {0} saved to device", totalSaveData));
                    }
                }
            }
            command.getStatusValues(status);
        }
        catch (Exception ex)
        {
            SyncStatus.Update("DeviceConnectionFailedException");
            // Device exceptions are logged and swallowed; the caller only sees the returned flag.
            Writelog.Log.add_log(string.Format("Error - {0}", ex.ToString()));
        }
        finally
        {
            // A mock reader reports the size of the list, and a real reader reports the device's
            // user count.
            Writelog.Log.add_log(string.Format("Total records {0} saved to device. Database proxy valid {1} - {2}", IsMockScanner() ? userList.Count().ToString() : GetReaderTemplateCount().ToString(), isValid, status.GetGlobalStatus()));
        }


        return isUpdateSuccess;
    }

    private bool IsProxyValid()
    {
        // A mock reader always counts as valid.
        if (IsMockScanner()) return true;
        return currentReader.DatabaseProxy5G.IsValid();
    }

    private bool IsMockScanner()
    {
        // Mock mode depends only on the model string being exactly "Mock".
        if (currentReader.ScannerModel == "Mock")
           return true;

        return false;
    }

    private StatusSet AddUsers(RecordSet list)
    {
        StatusSet set;
        if (!IsMockScanner())
        {  
            // A real reader gets the records through its 5G database proxy.
            set = currentReader.DatabaseProxy5G.AddUsers(list);
        }
        else
        {
            //just traversing the objects
            //create enough files
            //copy override
            var storetempidnewreader = FolderTemplate.GetFolderTemplateList(Paths.Export(currentReader.ScannerIDString), GetBiodataFormat(), GetBiodataType());
            // Mock path: each record ID must convert to an unsigned integer. Every export file
            // with that ID is copied into the reader folder, overwriting any existing file, and a
            // new StatusSet is returned.
            var iterator = list.Iterator();
            while (iterator.HasNext())
            {
                var record = iterator.Next();
                var key = Convert.ToUInt32(record.GetRecordId());
                var matchcriteria = storetempidnewreader.FindAll(eachTempalte => eachTempalte.TemplateId == key);
                foreach (var matchtemplate in matchcriteria)
                {
                    var exportfilename = String.Format("{0}_{1}{2}", matchtemplate.TemplateId, matchtemplate.FingerIndex, GetBiodataFormat());
                    var filepath1 = Paths.Export(currentReader.ScannerIDString) + exportfilename;
                    var filepath2 = Paths.Reader(currentReader.ScannerIDString) + exportfilename;
                    System.IO.File.Copy(filepath1, filepath2, true);
                }
            }
            set = new StatusSet();
        }

        return set;
    }

    public BasicFPList Getfp(List<Template> templateIndexList)
    {
        BasicFPList mybasicFpList = new BasicFPList();
        try
        {
            foreach (Template tempIndex in templateIndexList)
            {
                // Builds the path "{export}\ID_finger.ext"; for ID 12 finger 3 this is
                // "{export}\12_3.pklite". If that file is missing, the same name is taken from the
                // failed folder.
                string filePath = string.Format
                    ("{0}\\{1}_{2}{3}", Paths.Export(currentReader.ScannerIDString), tempIndex.TemplateId,
                    tempIndex.FingerIndex, GetBiodataFormat());

                if (!File.Exists(filePath))
                    filePath = string.Format("{0}\\{1}_{2}{3}", Paths.Failed(currentReader.ScannerIDString), tempIndex.TemplateId, tempIndex.FingerIndex, GetBiodataFormat());

                // The file is read as bytes and deserialized into a BasicFP for the list.
                byte[] bioData = filePath.ConvertFromTem();
                BasicFP fp = HelperFunc.DeserializeFromBinary<BasicFP>(bioData);
                mybasicFpList.FpList.Add(fp);
            }
        }
        catch (Exception e)
        {
            // An exception stops reading the remaining files and is logged under the first entry's
            // ID. The caller gets whatever loaded before the failure.
            Writelog.Log.add_log(string.Format("[{0}] {1}", templateIndexList[0].TemplateId, e.Message));
        }
        return mybasicFpList;
    }

    /// <summary>
    /// Closing does nothing; the command is released only through ClearCommand.
    /// </summary>
    public override void CloseConnection()
    {
    }

    public override Dictionary<int, string> GetAccessLevels()
    {
        return SigmaAccessLevels.Get();
    }

    public override Boolean UpdateTemplateAccessLevel(UserTemplate selectedTemplate, List<Template> userTemplateList, int newRights)
    {
        // The user's finger files are found in the export folder, the name is fetched from the
        // server, the fingers are reloaded with the new role and the user is saved to the reader
        // again. Each step returns false at the first failure.
        var templateIndexList = FolderTemplate.GetFolderTemplateList(Paths.Export(currentReader.ScannerIDString), GetBiodataFormat(), GetBiodataType(), selectedTemplate);
        if (templateIndexList.Count == 0)
        {
            Writelog.Log.add_log(string.Format("Cannot find finger print templates indexes for {0}.", selectedTemplate.TemplateId));
            return false;
        }

        var pp = new PPCommands(null);
        // A new PPCommands built with null is used for this single server lookup.
        var enrollee = pp.GetEmpRecordFromServer(selectedTemplate.TemplateId.ToString());
        if (enrollee == null)
        {
            Writelog.Log.add_log(string.Format("Employee {0} record not found in wms.", selectedTemplate.TemplateId));
            return false;
        }

        Writelog.Log.add_log(string.Format("Employee {0} {1} record retrieved.", enrollee.FirstName, enrollee.LastName));
        Writelog.Log.add_log(string.Format("Updating user {0}", selectedTemplate.TemplateId));

        var basicFpList = Getfp(templateIndexList);
        if (basicFpList.FpList.Count == 0)
        {
            Writelog.Log.add_log(string.Format("Error de-serialize template {0} ", selectedTemplate.TemplateId));
            return false;
        }

        //replace with new rights
        foreach (var fp in basicFpList.FpList)
            fp.UserRole = (UserRights)newRights;


        // The new role has already been written onto every finger before the record is rebuilt.
        RecordSet recordSet = new RecordSet();
        command.BuildUserRecordList(basicFpList, enrollee, selectedTemplate.TemplateId.ToString(), recordSet);
        bool isSuccess = SaveUserListToReader(recordSet);
        if (!isSuccess)
            return false;


        // The export files move to the disabled folder only after the device has accepted the
        // update.
        var moveTemplate = new MoveTemplate();
        moveTemplate.ExportToDisabled(templateIndexList, currentReader.ScannerIDString, GetBiodataFormat());

        return true;
    }

    public override int SetDefaultConfigurations(string key, string value)
    {
        // Returns the command's result code; SetDevicePassword treats 1 as success.
        return command.SetReaderConfig(key, value);
    }

    public override int SetTimeDate(DateTime datetime)
    {
        return command.SetReaderTimeDate(datetime);
    }

    public override Int32 CheckTemplateExportNewFolder(List<Template> readerList)
    {
        // Counts reader templates that have no "ID_*.pklite" file in either the new or the export
        // folder, and asks the reader to extract those into the new folder. For example, ID 40
        // with no 40_* file in either folder is counted and requested.
        int templateCount = 0;
        var matchtemplateList = new List<Template>();
        var nlist = new RecordSet();
        string newPath = Paths.New(currentReader.ScannerIDString);
        string exportPath = Paths.Export(currentReader.ScannerIDString);

        foreach (Template template in readerList)
        {
            var samenameSearch = String.Format("{0}_*{1}", template.TemplateId, GetBiodataFormat());
            var pulledListInNew = System.IO.Directory.GetFiles(newPath, samenameSearch);
            var sentListInExport = System.IO.Directory.GetFiles(exportPath, samenameSearch);
            if (pulledListInNew.Count() == 0 && sentListInExport.Count() == 0)
            {
                nlist.Add(new Record(template.TemplateId.ToString()));
                templateCount++;
            }
        }

        try
        {
            // The count is returned even if extraction throws, because the error is only logged.
            if (nlist.Count() != 0)
                command.SaveTemplateFromReaderToNew(nlist, newPath, GetBiodataFormat());

        }
        catch (Exception)
        {
            Writelog.Log.add_log(string.Format("Error extracting templates from reader {0}", currentReader.ScannerIDString));
        }

        return templateCount;
    }

    /// <summary>
    /// Keeps export entries whose ID is not on the reader with the given bio type, one per finger
    /// entry. Each kept entry is copied as a new Template carrying only type, ID and finger index.
    /// </summary>
    public override List<Template> CompareList(List<Template> exportList, List<Template> readerList, BioType templateType)
    {
        List<Template> notInReaderList = new List<Template>();
        foreach (Template exportFolderTemplate in exportList.ToList())
        {
            if (readerList.Exists(record => record.TemplateId == exportFolderTemplate.TemplateId && record.BioDataType == templateType))
                continue;

            notInReaderList.Add(new Template
            {
                BioDataType = exportFolderTemplate.BioDataType,
                TemplateId = exportFolderTemplate.TemplateId,
                FingerIndex = exportFolderTemplate.FingerIndex,
            });
        }
        
        return notInReaderList;
    }

    public override void SetTimeAttendence()
    {
        // Sets the time-and-attendance mode from the reader's TaModeInt, then makes it mandatory
        // with "1".
        SetDefaultConfigurations(
            AppconfigKeys.TnA,
            currentReader.TaModeInt.ToString());

        SetDefaultConfigurations(
            AppconfigKeys.TnAMandatory,
            "1");
    }

    public override void SetDevicePassword()
    {
        try
        {
            // The log line is written only when the reader returns 1; the PIN is set in either
            // case.
            if (SetDefaultConfigurations("misc.LCD_login_option", "3") == 1)
                Writelog.Log.add_log("Lcd login option set default to 2 (ID + Biometric)");

            command.SetDevicePin(currentReader.AdminPin);
        }
        catch (Exception ex)
        {
            // Any failure in either step is logged and swallowed.
            Writelog.Log.add_log_basic("Error occured:", ex);
        }
    }

    public override void UpdateReaderList(List<Template> readerList, Template serverTemplate)
    {
        // Drops every reader entry with the server template's ID, whatever its finger index.
        readerList.RemoveAll(readerTemplate => readerTemplate.TemplateId == serverTemplate.TemplateId);
    }

    #endregion Override Functions
}
