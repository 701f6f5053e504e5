/*
 * Runs one template sync pass between a connected reader, that reader's new, export, failed and
 * disabled folders, and the server reached through PPCommands. ReaderPushPullRoutine drives it: it
 * loads the reader's saved sync stage and reads the reader's template list into readerList, then
 * calls the private steps in a fixed order: force sync, directory check, recovery of an
 * interrupted run, archiving, extraction, download, upload, storing to the reader and removal of
 * inactive templates. readerList, serverTemplates and the reader identity fields are instance
 * state shared by those steps. SyncStatus is static and records the current stage on disk, so a
 * run that stops during the download or the store can be picked up by CheckPcShutdown on the next
 * run. The steps from archiving onward catch and log their own exceptions, so a failure in one of
 * them does not stop the ones after it.
 */
using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.PushPull.PushPullMain;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using dradavo.Desktop.FingerScanner.PPService;
using System;
using System.Collections.Generic;
using System.IO;


namespace dradavo.Desktop.FingerScanner.BLL.PushPull
{
    public class PerformPushPull
    {
        /// <summary>
        /// Static flag that the steps below set to true whenever templates change on the reader, in
        /// the folders or on the server; nothing in this class sets it back to false.
        /// </summary>
        public static bool IsReaderTemplateNeedUpdateWms { get; set; }

        /// <summary>
        /// Templates currently on the reader. GetReaderTemplates reloads it, and it is passed by
        /// reference to the scanner's compare, update, remove and store calls, so every later step
        /// works on the same list object.
        /// </summary>
        List<Template> readerList = new List<Template>();
        PPCommands ppcommands = null;
        dradavo.Desktop.FingerScanner.BLL.Abstract.Scanner scannerActions = null;

        public delegate void dlgProgress(int progressValue, string progressText);
        /// <summary>
        /// Raised with a percentage, 5 to 100 over one routine, and a caption; the ?. calls make it
        /// a no-op when no handler is attached.
        /// </summary>
        public event dlgProgress Progress;
                
        /// <summary>
        /// Reader identity and biodata type captured at the start of ReaderPushPullRoutine; the
        /// private steps read these fields instead of asking the scanner again, so they hold
        /// defaults until the routine has run.
        /// </summary>
        int ReaderID = 0;
        string ReaderIDStr = null;
        BioType BioDataType = BioType.None;
        /// <summary>
        /// Filled only by the batched path of GetTemplatesFromServer and not reset here;
        /// StoreTemplateList hands both to the scanner.
        /// </summary>
        List<Template> serverTemplates = null;
        bool isServerTempaltes = false;

        /// <summary>
        /// Both collaborators come from the same scanner object, so PPCommands is tied to the
        /// reader that is current at construction.
        /// </summary>
        public PerformPushPull(dradavo.Desktop.FingerScanner.BLL.Abstract.Scanner scannerBehaviour)
        {            
            ppcommands = new PPCommands(scannerBehaviour.currentReader.ScannerIDString);
            scannerActions = scannerBehaviour;
        }       

        public void open()
        {
            scannerActions.OpenConnection();
        }

        public void close()
        {
            scannerActions.CloseConnection();
        }

        public void ReaderPushPullRoutine()
        {
            // Identity and type are read before the live check, so they are set even when the
            // routine returns early without syncing.
            bool connectionStatus = scannerActions.currentReader.IsConnectionLive;            
            ReaderID = scannerActions.currentReader.ScannerIDInteger;
            ReaderIDStr = scannerActions.currentReader.ScannerIDString;
            BioDataType = scannerActions.GetBiodataType();
            
            // A reader that is not connected is skipped silently: no progress is reported and the
            // status file is not read.
            if (!connectionStatus)
                return;
            
            int totalStoredReaderTemplates = scannerActions.GetReaderTemplateCount();

            // A negative count is treated as an error code from the scanner. It is logged and the
            // reader is marked not connected, so IsConnectionLive reports the failure. The count
            // has no other use.
            if (totalStoredReaderTemplates < 0)
            {
                Writelog.Log.add_log(string.Format("Error retreiving total number of templates. Code {0}", totalStoredReaderTemplates));
                scannerActions.currentReader.IsConnectionLive = false;
                return;
            }

            // Must run before any step that touches SyncStatus.Stage: it points the status file at
            // this reader and loads or creates the record that GetDirStatus and CheckPcShutdown
            // read.
            SyncStatus.Read(ReaderIDStr);
            Progress?.Invoke(5, "Check reader templates");
            // readerList is loaded first because every later step compares against it or passes it
            // to the scanner.
            GetReaderTemplates();
           
            Progress?.Invoke(10, "Check reader force sync status on server");
            GetReaderForceSyncStatus();
           
            Progress?.Invoke(15, "Check contractor association");
            GetDirStatus();
            
            Progress?.Invoke(20, "Check incomplete template sync");
            // Recovery of an interrupted previous run comes before archiving because it may store
            // templates to the reader and reload readerList.
            CheckPcShutdown();
            
            Progress?.Invoke(30, "Sync in progress");
            SetTemplatesInactive();
             
            Progress?.Invoke(40, "Extract new templates");
            CheckTemplatesExist();

            Progress?.Invoke(50, "Download server templates");
            // The stage is written before the download. If the process stops during it, the next
            // run finds this value and CheckPcShutdown moves the export templates from
            // GetTemplateDifference to the disabled folder. GetTemplatesFromServer clears the
            // stage again in its finally block.
            SyncStatus.Update("GetTemplatesFromServer");
            GetTemplatesFromServer();

            Progress?.Invoke(60, "Upload new templates to server");
            PushServerTemplates();

            Progress?.Invoke(70, "Store templates to reader");            
            // Storing runs after both the download and the upload, so the export folder already
            // holds the server's templates and the newly pushed ones when it is written to the
            // reader.
            StoreTemplates();
            RemoveInactiveFromReader();

            Writelog.Log.add_log(string.Format("{0} template count {1} updated in wms", scannerActions.currentReader.GetUnitId(), readerList.Count));

            Progress?.Invoke(100, "Template sync complete.");
            Writelog.Log.add_log(string.Format("Reader {0} connection closed", scannerActions.currentReader.GetUnitId()));
        }

        /// <summary>
        /// Sends the directory IDs saved by the previous run to the server, and removes the
        /// templates it returns from the reader and from the export folder. It then saves the
        /// reader's current directory list, so the next run compares against that list. On a first
        /// run DirIds is the empty list created by SyncStatus.Read.
        /// </summary>
        void GetDirStatus()
        {
            List<Template> removeFromReader = ppcommands.CheckDirStatus(SyncStatus.Stage.DirIds, ReaderID, BioDataType);
            
            if (removeFromReader.Count > 0)
            {                
                scannerActions.RemoveReaderTemplate(removeFromReader, readerList, false);

                MoveTemplate move = new MoveTemplate();
                move.ExportToDisabled(removeFromReader, scannerActions.currentReader.ScannerIDString, scannerActions.GetBiodataFormat());
            }

            var reaaderDirIds = ppcommands.GetDirList(ReaderID);           
            SyncStatus.UpdateDirList(reaaderDirIds);
        }

        /// <summary>
        /// Acts only when the application setting and the server flag for this reader are both on,
        /// so the argument passed on is always true.
        /// </summary>
        void GetReaderForceSyncStatus()
        {
            if (AppConfig.IsServerForceSync)
            {
                bool isForceSync = ppcommands.GetReaderForceSync(ReaderID);

                if (isForceSync)
                {
                    ClearAllExistingTemplates(isForceSync);
                }
                
            }
        }

        /// <summary>
        /// Replaces readerList with a fresh list from the scanner, so the object the earlier steps
        /// held is no longer the shared one.
        /// </summary>
        public void GetReaderTemplates()
        {
            readerList = scannerActions.GetTemplateIdListFromReader();
        }

        /// <summary>
        /// Acts on the stage the previous run left in the status file. After an interrupted
        /// download, the export templates in the difference move to the disabled folder. After an
        /// interrupted store, or one of the two exception-named stages, they are stored to the
        /// reader again and readerList is reloaded. Any other stage, including the empty one left
        /// by a normal finish, changes nothing, though the difference is still computed and logged.
        /// </summary>
        void CheckPcShutdown()
        {
            List<Template> folderTemplateList = GetTemplateDifference();
           
            if (SyncStatus.Stage.CurrentStage == "GetTemplatesFromServer")
            {
                MoveTemplate move = new MoveTemplate();
                move.ExportToDisabled(folderTemplateList, scannerActions.currentReader.ScannerIDString, scannerActions.GetBiodataFormat());
                Writelog.Log.add_log(string.Format("{0} templates are sent from export to disabled folder due to incomplete sync...OK", folderTemplateList.Count));
                SyncStatus.Update(string.Empty);
            }
            else if (SyncStatus.Stage.CurrentStage == "ServiceNotFoundException"
                || SyncStatus.Stage.CurrentStage == "DeviceConnectionFailedException"
                || SyncStatus.Stage.CurrentStage == "StoreTemplatesToReader")
            {
               
                // A failed restore is only logged. The stage is cleared in finally either way, so
                // the same restore is not tried again on the next run.
                try
                {
                    Writelog.Log.add_log(string.Format("[Restore {0} templates]", folderTemplateList.Count));
                    StoreTemplateList(folderTemplateList);
                    GetReaderTemplates();
                }
                catch (Exception ex)
                {
                    Writelog.Log.add_log("[IncompleteSync]" + ex.ToString());
                }                
                finally
                {
                    SyncStatus.Update(string.Empty);
                }
            }
        } 

        /// <summary>
        /// When archiving is enabled, the export templates from GetTemplateDifference move to the
        /// disabled folder and are archived on the server for this reader; any exception is logged
        /// and swallowed.
        /// </summary>
        void SetTemplatesInactive()
        {
            try
            {
                Writelog.Log.add_log(string.Format("Template to archive {0}", AppConfig.IsSyncRemovedTemplate));

                if (AppConfig.IsArchiveUpdateTemplate)
                {
                    List<Template> folderTemplateList = GetTemplateDifference();
                    // With an empty reader list every export file would count as removed, so
                    // nothing is moved in that case and the files are stored to the reader.
                    if (folderTemplateList.Count > 0 && readerList.Count != 0)
                    {
                        //Moving inactive templates to disabled folder from export
                        Writelog.Log.add_log(string.Format("{0} templates are moving from export to disabled folder", folderTemplateList.Count));

                        MoveTemplate move = new MoveTemplate();
                        move.ExportToDisabled(folderTemplateList, scannerActions.currentReader.ScannerIDString, scannerActions.GetBiodataFormat());
                        Writelog.Log.add_log(string.Format("{0} templates are moved from export to disabled folder...OK", folderTemplateList.Count));

                        //Server API. Make inactive on server
                        Writelog.Log.add_log(string.Format("{0} templates archived on the server", folderTemplateList.Count));

                        int removedTempCount = 0;
                        if (readerList.Count != 0)
                            removedTempCount = ppcommands.SetReaderTemplatesArchiveUpdate(folderTemplateList, ReaderID, BioDataType);
                               
                        //removedTempCount 0 is also ok
                        Writelog.Log.add_log(string.Format("{0} templates archived on the server", removedTempCount));
                        // Set even when the server archived none, because the export folder has
                        // already changed locally.
                        IsReaderTemplateNeedUpdateWms = true;
                    }
                }
            }
            catch (Exception e)
            {
                Writelog.Log.add_log(e.ToString());
            }
        }

        /// <summary>
        /// Loads this reader's export folder in its biodata format and lets the scanner compare it
        /// with readerList. Both callers here act on the result: they either disable those
        /// templates or restore them to the reader.
        /// </summary>
        public List<Template> GetTemplateDifference()
        {            
            Writelog.Log.add_log(string.Format("{0} user(s) on the reader", readerList.Count));
            List<Template> folderTemplateList = FolderTemplate.GetFolderTemplateList(Paths.Export(scannerActions.currentReader.ScannerIDString), scannerActions.GetBiodataFormat(), BioDataType);
            Writelog.Log.add_log(string.Format("{0} templates in export folder", folderTemplateList.Count));
            return scannerActions.CompareList(folderTemplateList, readerList, BioDataType);
        }

        /// <summary>
        /// Hands readerList to the scanner's CheckTemplateExportNewFolder and logs the returned
        /// count as extracted templates. An exception is logged and swallowed, so the download step
        /// still runs.
        /// </summary>
        void CheckTemplatesExist()
        {           
            try
            {
                int addedExportTemplateCount = scannerActions.CheckTemplateExportNewFolder(readerList);
                Writelog.Log.add_log(string.Format("{0} template extracted.", addedExportTemplateCount));
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log(ex.ToString());
            }
        }

        /// <summary>
        /// Pushes each template file in the reader's new folder to the server, one at a time. An
        /// accepted template moves to the export folder, so StoreTemplates later writes it to the
        /// reader. An exception ends the remaining pushes for this run and is only logged.
        /// </summary>
        void PushServerTemplates()
        {
            try
            {
                Writelog.Log.add_log("Push new template to server");

                List<Template> newTemplatesFolder = FolderTemplate.GetFolderTemplateList(Paths.New(scannerActions.currentReader.ScannerIDString), scannerActions.GetBiodataFormat(), BioDataType);
                Writelog.Log.add_log(string.Format("{0} new templates", newTemplatesFolder.Count));

                foreach (Template item in newTemplatesFolder)
                {
                    // Name is TemplateId, an underscore and FingerIndex, with the format string
                    // appended as is; this is the same scheme MoveTemplate uses for the other
                    // folders.
                    string fileName = string.Format("{0}_{1}{2}", item.TemplateId, item.FingerIndex, scannerActions.GetBiodataFormat());
                    string filePath = Paths.New(scannerActions.currentReader.ScannerIDString) + fileName;

                    PushTemplateStatusRecord status = ppcommands.PushNewTemplateToDB(item.TemplateId, item.FingerIndex, item.BioDataType, ReaderID, filePath);

                    if (status.PushStatus == Status.Success)
                    {
                        string dest = Paths.Export(scannerActions.currentReader.ScannerIDString) + fileName;
                        Extension.Methods.Extensions.MoveFile(filePath, dest, true);
                        Writelog.Log.add_log(string.Format("{0}_{1} push ok", item.TemplateId, item.FingerIndex));

                        // The last sync date advances after each successful push rather than once
                        // at the end, so pushes already made keep their date if a later one
                        // throws.
                        ppcommands.UpdateLastSyncDate(ReaderID, item);
                        IsReaderTemplateNeedUpdateWms = true;
                    }
                    else
                    {
                        // By De Morgan, this branch runs when ErrorType's value is 0 or it is
                        // TemplateHaveNoOrg, AddRecordError or TemplateInactive. In that case the
                        // file goes to the disabled folder and the template is removed from the
                        // reader. For example, value 0 makes the inner && false and the negation
                        // true. Any other error type leaves the file in the new folder, so it is
                        // loaded and pushed again on the next run.
                        if (!((int)status.ErrorType != 0 && status.ErrorType != ErrorTypes.TemplateHaveNoOrg && status.ErrorType != ErrorTypes.AddRecordError)
                            || status.ErrorType == ErrorTypes.TemplateInactive)
                        {
                            Writelog.Log.add_log(string.Format("Template {0}_{1} push error: {2} error type={3}", item.TemplateId, item.FingerIndex, status.ErrorDescription, status.ErrorType));
                            string dest = Paths.Disabled(scannerActions.currentReader.ScannerIDString) + fileName;
                            Extension.Methods.Extensions.MoveFile(filePath, dest, true);
                            Writelog.Log.add_log(string.Format("Moved Template {0}_{1} to disabled folder", item.TemplateId, item.FingerIndex));

                            List<Template> existingTemplate = new List<Template>();
                            existingTemplate.Add(item);
                            scannerActions.RemoveReaderTemplate(existingTemplate, readerList, false);                           
                        }
                        else
                        {
                            Writelog.Log.add_log(string.Format("Template {0}_{1} push error: {2}", item.TemplateId, item.FingerIndex, status.ErrorDescription));
                            if (status.IsSupportTicketCreated)
                                Writelog.Log.add_log("Support ticket created.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log(ex.ToString());
            }
        }

        /// <summary>
        /// Downloads this reader's templates into the export folder. With TemplateBatch 0, the
        /// server returns a template list and the bytes of each template are fetched separately.
        /// Otherwise the server returns biodata IDs, and TemplateManager loads the templates with
        /// their bytes in batches of ServerBatchSize.
        /// </summary>
        void GetTemplatesFromServer()
        {
            List<Template> templatesFromServer = null;
            bool clearAllExisting = false;
            int downloadedCount = 0;

            try
            {
                if (AppConfig.TemplateBatch == 0)
                {
                    // clearAllExisting is set by reference by the server call; the batched branch
                    // below does the same.
                    templatesFromServer = ppcommands.GetAllTemplatesFromServer(ReaderID, AppConfig.TemplateSyncConfigAllOrNew, ref clearAllExisting, BioDataType);
                }
                else
                {
                    List<int> bioDataIDs = ppcommands.GetContactBioDataIDs(ReaderID, AppConfig.TemplateSyncConfigAllOrNew, ref clearAllExisting, BioDataType);
                    // With no IDs, templatesFromServer stays null and the download is skipped, but
                    // a clear requested by the server still happens below.
                    if (bioDataIDs.Count > 0)
                    {
                        ITemplateManager tempMgr = new TemplateManager(null);
                        templatesFromServer = tempMgr.LoadFromServer(bioDataIDs, ppcommands, AppConfig.ServerBatchSize, BioDataType);
                        isServerTempaltes = true;
                        serverTemplates = templatesFromServer;
                    }
                }
                
                // Clearing runs before any file is saved: ClearAllExistingTemplates moves every
                // file in the export folder to disabled, so clearing later would take the fresh
                // downloads with it.
                if (clearAllExisting)
                {
                    Writelog.Log.add_log("Clear existing templates");
                    ClearAllExistingTemplates(clearAllExisting);
                    IsReaderTemplateNeedUpdateWms = true;
                }

                if (templatesFromServer != null)
                {
                    Writelog.Log.add_log(string.Format("{0} templates to download", templatesFromServer.Count));
                    try
                    {
                        foreach (Template item in templatesFromServer)
                        {
                            byte[] templateByte = null;
                            if (AppConfig.TemplateBatch == 0)
                            {
                                templateByte = ppcommands.GetSingleTemplateFromServer(item.TemplateId, item.FingerIndex, item.BioDataType, ReaderID);
                            }
                            else
                            {
                                templateByte = item.BioData;
                            }
                            Writelog.Log.add_log(string.Format("{0}_{1}", item.TemplateId, item.FingerIndex), false);
                                                       
                            string filePath = string.Format(Paths.Export(scannerActions.currentReader.ScannerIDString) + "{0}_{1}{2}", item.TemplateId, item.FingerIndex, scannerActions.GetBiodataFormat());

                            Extension.Methods.Extensions.SaveTemplateToDisk(templateByte, item.TemplateId, item.FingerIndex, filePath);
                            downloadedCount++;

                            scannerActions.UpdateReaderList(readerList, item);                            
                            Extension.Methods.Extensions.UpdateUI(downloadedCount, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // downloadedCount counts only the templates saved before the failure, so
                        // the last saved one is at index downloadedCount - 1. For example, with 10
                        // templates and a failure while saving the fourth, the count is 3 and the
                        // date comes from templatesFromServer[2]. The wrapped exception reaches
                        // the outer catch, which logs it.
                        if (downloadedCount > 0)
                            ppcommands.UpdateLastSyncDate(ReaderID, templatesFromServer[downloadedCount - 1]);
                        throw new Exception("Error occured:" + ex.ToString());
                    }                  
                    
                    Extension.Methods.Extensions.UpdateUI(downloadedCount, true);
                    Writelog.Log.add_log(string.Format("{0} templates downloaded from server complete", downloadedCount));
                    // After a complete, non-empty download, the sync date is taken from the last
                    // template; an empty list leaves it unchanged.
                    if (templatesFromServer.Count > 0 && downloadedCount == templatesFromServer.Count)
                    {
                        ppcommands.UpdateLastSyncDate(ReaderID, templatesFromServer[templatesFromServer.Count - 1]);
                        IsReaderTemplateNeedUpdateWms = true;
                    }
                    else if(templatesFromServer.Count > 0 && downloadedCount < templatesFromServer.Count)
                    {
                        ppcommands.UpdateLastSyncDate(ReaderID, templatesFromServer[downloadedCount - 1]);
                        IsReaderTemplateNeedUpdateWms = true;
                    }
                }                   
                else
                    Writelog.Log.add_log("No templates to download");
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log("Cannot connect webservice " + ex.Message);
            }
            finally
            {
                // The stage is cleared here even after an exception, so only a process that stops
                // during the download leaves GetTemplatesFromServer in the status file for
                // CheckPcShutdown.
                SyncStatus.Update(string.Empty);
            }
        }

        /// <summary>
        /// Marks the StoreTemplatesToReader stage, moves eligible failed templates back to export,
        /// and writes the whole export folder to the reader. The stage is cleared in finally, so it
        /// stays in the file only if the process stops during the store; the next run's
        /// CheckPcShutdown then stores the difference again.
        /// </summary>
        void StoreTemplates()
        {
            try
            {
                SyncStatus.Update("StoreTemplatesToReader");
                FailedTemplatesAddToExport();

                List<Template> exportFolderTemplateList = FolderTemplate.GetFolderTemplateList(Paths.Export(scannerActions.currentReader.ScannerIDString), scannerActions.GetBiodataFormat(), BioDataType);
                StoreTemplateList(exportFolderTemplateList);
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log("[StoreTemplates]" + ex.ToString());
            }
            finally
            {
                SyncStatus.Update(string.Empty);
            }
        }

        /// <summary>
        /// Only templates whose TemplateId has two or more files in the failed folder are handled;
        /// a lone failed file stays there. Each file in such a group returns to export when the
        /// export listing for item has no entry with the same ID, finger and type, and goes to
        /// disabled when it has one. Example: failed holds 7_1, 7_2 and 9_1, and the export listing
        /// has 7_1 only. Then 9_1 stays, 7_1 moves to disabled and 7_2 moves to export.
        /// </summary>
        void FailedTemplatesAddToExport()
        {
            string temFormat = scannerActions.GetBiodataFormat();
            string readerIdLocal = scannerActions.currentReader.ScannerIDString;
            
            List<Template> failedFolderList = FolderTemplate.GetFolderTemplateList(Paths.Failed(scannerActions.currentReader.ScannerIDString), temFormat, BioDataType);
            Writelog.Log.add_log("Failed folder template count=" + failedFolderList.Count);

            MoveTemplate move = new MoveTemplate();
            for (int i = 0; i < failedFolderList.Count; i++)
            {
                Template item = failedFolderList[i];
                List<Template> failedList = failedFolderList.FindAll(t => t.TemplateId == item.TemplateId);

                if (failedList.Count < 2)
                    continue;

                foreach (Template temp in failedList)
                {
                    List<Template> exportFolderList = FolderTemplate.GetFolderTemplateList(Paths.Export(readerIdLocal), temFormat, BioDataType, item);
                    bool isContains = exportFolderList.Exists(exist => (exist.TemplateId == temp.TemplateId && exist.FingerIndex == temp.FingerIndex && exist.BioDataType == temp.BioDataType));
                    if (!isContains)
                    {
                        move.FailedToExport(new List<Template> { temp }, readerIdLocal, temFormat);
                    }
                    else
                    {
                        move.FailedToDisabled(new List<Template> { temp }, readerIdLocal, temFormat);
                    }
                }

            }
        }

        /// <summary>
        /// Bundles the templates to store with the shared readerList, serverTemplates (null until a
        /// batched download has run on this instance) and ppcommands; the storing itself is left to
        /// the scanner.
        /// </summary>
        void StoreTemplateList(List<Template> exportTemplateList)
        {
            StoreTemplateLists lists = new StoreTemplateLists();
            lists.ExportFolderList = exportTemplateList;
            lists.ReaderTemplateList = readerList;
            lists.ServerTemplates = serverTemplates;
            lists.IsServerTemplateCBD = isServerTempaltes;
            lists.PPCommand = ppcommands;

            scannerActions.StoreExportTemplateToReader(lists);
        }

        /// <summary>
        /// Returns at once when readerList is empty. Otherwise, templates the server lists as
        /// disabled for this reader are removed from the reader, their export files move to
        /// disabled, and the sync date is taken from the last one returned. Exceptions are logged
        /// and swallowed.
        /// </summary>
        void RemoveInactiveFromReader()
        {
            try
            {
                if (readerList.Count == 0)
                    return;

                List<Template> templatesToRemove = ppcommands.GetDisableContactListFromServer(ReaderID, BioDataType);
                if (templatesToRemove.Count > 0)
                {
                    scannerActions.RemoveReaderTemplate(templatesToRemove, readerList, false);
                    Writelog.Log.add_log(string.Format("Removing {0} inactive template", templatesToRemove.Count));
                    MoveTemplate move = new MoveTemplate();
                    move.ExportToDisabled(templatesToRemove, scannerActions.currentReader.ScannerIDString, scannerActions.GetBiodataFormat());

                    ppcommands.UpdateLastSyncDate(ReaderID, templatesToRemove[templatesToRemove.Count - 1]);
                }
                else
                    Writelog.Log.add_log("Removing 0 inactive template");

            }
            catch (Exception ex)
            {
                Writelog.Log.add_log(ex.ToString());
            }
        }
        
        /// <summary>
        /// Moves every file in the export folder, whatever its format, to the disabled folder under
        /// the same name, then asks the scanner to remove all of readerList from the reader. The
        /// caller's flag is passed on to that call.
        /// </summary>
        public  void ClearAllExistingTemplates(bool clearAllReaderTemp)
        {
            string destFile = Paths.Disabled(scannerActions.currentReader.ScannerIDString);
            Writelog.Log.add_log("Clear export templates/[clearAllReaderTemp]=" + clearAllReaderTemp);

            Array.ForEach(Directory.GetFiles(Paths.Export(scannerActions.currentReader.ScannerIDString)), delegate (string filePath)
            {
                // Paths.Disabled and the file name are joined by plain concatenation, as in the
                // other path joins in this class.
                Extension.Methods.Extensions.MoveFile(filePath, string.Format("{0}{1}", destFile, Path.GetFileName(filePath)), true);
            });

            if (readerList.Count > 0)
                Writelog.Log.add_log(string.Format("Remove {0} templates from reader", readerList.Count));

            // readerList is passed both as the templates to remove and as the reader list.
            scannerActions.RemoveReaderTemplate(readerList, readerList, clearAllReaderTemp);
        }
    }
}
