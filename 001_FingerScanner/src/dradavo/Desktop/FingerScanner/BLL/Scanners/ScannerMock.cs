namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{ 
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using dradavo.Desktop.FingerScanner.PPService;
    using dradavo.Desktop.FingerScanner.BLL.Abstract;
    using dradavo.Desktop.FingerScanner.BLL.General;
    using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
    using dradavo.Desktop.FingerScanner.BLL.PushPull;
    using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
    using Ralsalio.ValsaRen.Maci;

    /// <summary>
    /// Stands in for a reader by using the Reader, Export and New folders of the current scanner id
    /// as its storage. Template files are named "{TemplateId}_{FingerIndex}.pklite". Comparing and
    /// storing are handed to Scanner5G.
    /// </summary>
    public class ScannerMock : Scanner
    {

        #region Properties

        /// <summary>
        /// Each read of this property builds a new Scanner5G bound to the same currentReader, so no
        /// state is kept between calls.
        /// </summary>
        private Scanner5G Scanner5GForReader
        {
            get
            {
                Scanner5G _scanner5G = new Scanner5G();
                _scanner5G.currentReader = currentReader;
                // The command setup runs after currentReader is assigned, so it sees the same
                // reader this object uses.
                _scanner5G.SetCommand(currentReader);
                return _scanner5G;
            }
        }
        #endregion



        #region Scanner Methods
        /// <summary>
        /// Open the connection with the Scanner
        /// </summary>
        public override void OpenConnection()
        {
            // Only the flag is set, because no device is opened. Callers that check
            // IsConnectionLive still proceed.
            currentReader.IsConnectionLive = true;
        }

        /// <summary>
        /// Retrieves the number of templates in the reader
        /// </summary>
        /// <returns></returns>
        public override int GetReaderTemplateCount()
        {

            var templates = GetTemplateIdListFromReader();
            // Keeps one entry per TemplateId, so a user with several finger files counts once. For
            // example, 5_1.pklite, 5_2.pklite and 7_1.pklite give a count of 2.
            templates = templates.GroupBy(t => t.TemplateId).Select(ind => ind.First()).ToList();

            return templates.Count;
        }


        /// <summary>
        /// Compares the contents of the export folder with the reader's files
        /// </summary>  
        /// <param name="readerList">List of templates already in the reader</param>
        /// <returns>The number of templates copied to the new folder</returns>
        public override int CheckTemplateExportNewFolder(List<Template> readerList)
        {
            int count = 0;
            string strNewDir = Paths.New(currentReader.ScannerIDString);
            string strExportDir = Paths.Export(currentReader.ScannerIDString);

            List<Template> list = new List<Template>();
            foreach (var t in readerList)
            {
                // The wildcard stands for the finger index, so a template counts as present if any
                // finger file of that id is in either folder.
                string fileSearchPattern = string.Format("{0}_*{1}", t.TemplateId, GetBiodataFormat());
                var srcNew = System.IO.Directory.GetFiles(strNewDir, fileSearchPattern);
                var srcExport = System.IO.Directory.GetFiles(strExportDir, fileSearchPattern);


                // A template is collected only when neither the New folder nor the Export folder
                // has a file for its id. The return value counts only these.
                if (srcNew.Count() == 0 && srcExport.Count() == 0)
                {
                    list.Add(t);
                    count++;
                }

            }

            foreach (Template template in list)
            {
                string fileName = string.Format("{0}_{1}{2}", template.TemplateId, template.FingerIndex, GetBiodataFormat());
                string source = Paths.Reader(currentReader.ScannerIDString) + fileName;
                string destination = Paths.New(currentReader.ScannerIDString) + fileName;
                // Overwrites any file already in the New folder. If the source file is missing
                // from the Reader folder, the exception ends the loop, and the templates already
                // copied stay in New.
                System.IO.File.Copy(source, destination, true);

                string indexString = null;
                indexString = template.TemplateId.ToString() + "," + indexString;
                Writelog.Log.add_log(string.Format("Id:{0} Index: {1} {2}", template.TemplateId, indexString, "OK"));
                indexString = "";
            }

            return count;
        }

        /// <summary>
        /// Clears the database of the current reader if available
        /// </summary>
        public override void ClearCommand()
        {
        }

        /// <summary>
        /// Close the connection with the Scanner
        /// </summary>
        public override void CloseConnection()
        {
        }

        /// <summary>
        /// Compares the contents of the export folder with the reader's files.
        /// </summary>
        /// <param name="exportTemplate">the file path of the template in the export folder</param>
        /// <param name="readerTemplate">Templates currently in the reader</param>
        /// <param name="templateType">Format of the templates</param>
        /// <returns>A list of templates that do not exist in the reader's file list</returns>
        public override List<Template> CompareList(List<Template> exportTemplate, List<Template> readerTemplate, BioType templateType)
        {

            // The templateType argument is not used here. The comparison always runs with the
            // MaSigmaFPTemplate format.
            return Scanner5GForReader.CompareList(exportTemplate, readerTemplate, BioType.MaSigmaFPTemplate);
        }

        /// <summary>
        /// Get a collection of access levels of this device
        /// </summary>
        /// <returns></returns>
        public override Dictionary<int, string> GetAccessLevels()
        {
            // Returns a new dictionary on each call, so callers may change it freely.
            return SigmaAccessLevels.Get();
        }

        /// <summary>
        /// Returns the format of the fingerprint templates of the current scanner
        /// </summary>
        /// <returns>format name</returns>
        public override string GetBiodataFormat()
        {
            return ".pklite";
        }

        /// <summary>
        /// The fingerprint templates of this reader
        /// </summary>
        /// <returns></returns>
        public override BioType GetBiodataType()
        {
            return BioType.MaSigmaFPTemplate;
        }

        /// <summary>
        /// Returns the description of an error returned from this reader
        /// </summary>
        /// <param name="errorCode">the error code returned from the reader.</param>
        /// <returns>the error description</returns>
        public override string GetErrorMessage(int errorCode)
        {
            // Always returns null, whatever the code, so callers that show this text must allow
            // for null.
            return null;
        }

        /// <summary>
        /// Retrieves a list of Template Object (contains unique userid, and finger index) found in the reader
        /// </summary>
        /// <returns></returns>
        public override List<Template> GetTemplateIdListFromReader()
        {
            // The list is built from the Reader folder with the .pklite extension, so only files
            // in that format are seen.
            return FolderTemplate.GetFolderTemplateList(
                    Paths.Reader(currentReader.ScannerIDString),
                    GetBiodataFormat(),
                    BioType.MaSigmaFPTemplate);
        }

        /// <summary>
        /// This method removes the templates from the reader, if clearall=false, 
        /// it will remove the list defined in the param otherwise it will just wipe
        /// it all out. It removes depending on the settings in appconfig.
        /// </summary>
        /// <param name="templateToRemoveList">the list of template to remove</param>
        /// <param name="readerList">The list of templates already in the reader</param>
        /// <param name="clearAllReaderTemp">true to clear reader, false not to</param>
        public override void RemoveReaderTemplate(List<Template> templateToRemoveList, List<Template> readerList, bool clearAllReaderTemp)
        {
            // templateToRemoveList is read before any check, so it must not be null even when
            // clearing everything.
            Writelog.Log.add_log(templateToRemoveList.Count.ToString() + " Templates to remove from reader");

            if (clearAllReaderTemp)
            {
                //Store fingerprint exclusion list
                RecordSet excludedList = new RecordSet();

                // Excluded users' files are left in the Reader folder, so clearing everything keeps
                // them as the 5G clear stores them back.
                TemplateExclusion.GetList();
                Writelog.Log.add_log("Retrieve excluded");
                foreach (var item in TemplateExclusion.List)
                    excludedList.Add(new Record(item.ToString()));


                //Clear all users 
                List<string> fil = Directory.GetFiles(Paths.Reader(currentReader.ScannerIDString), string.Format("*{0}", GetBiodataFormat())).ToList();
                fil.RemoveAll(file => TemplateExclusion.List.Any(id => Path.GetFileName(file).StartsWith(id + "_")));
                Writelog.Log.add_log("Clear All");
                // A limit of 0 deletes every file it is given, in one pass.
                ClearReader(0, fil);

                // Emptied so the caller's view matches the now empty Reader folder.
                readerList.Clear();

                Writelog.Log.add_log("Clear reader...OK");

                if (excludedList.Count() != 0)
                {
                    Writelog.Log.add_log("Store exclusion list to reader");
                }
            }
            else
            {
                List<string> fileNames = new List<string>();

                Writelog.Log.add_log(string.Format("Remove {0} templates", templateToRemoveList.Count));

                // Returns before RemReadTem, so an empty request neither touches the folder nor
                // changes readerList.
                if (templateToRemoveList.Count == 0) return;

                foreach (var item in templateToRemoveList)
                {
                    string filename = Paths.Reader(currentReader.ScannerIDString)
                                      + string.Format("{0}_{1}{2}", item.TemplateId, item.FingerIndex, GetBiodataFormat());

                    fileNames.Add(filename);
                    Writelog.Log.add_log(string.Format("{0}", item.TemplateId.ToString()));
                }


                // Returns 1 when every batch succeeded and -1 on failure. readerList is changed
                // only when the result is 1.
                int result = RemReadTem(fileNames);

                if (result == 1)
                {
                    // Clear reader list
                    if (templateToRemoveList != null)
                        Array.ForEach(templateToRemoveList.ToArray(), templateToDelete =>
                        {
                            // Drops only the removed finger, as only its file was deleted.
                            readerList.RemoveAll(readerTemplate => readerTemplate.TemplateId == templateToDelete.TemplateId && readerTemplate.FingerIndex == templateToDelete.FingerIndex);
                        });
                }
                else
                {
                    Writelog.Log.add_log(string.Format("Error: remove template from {0}", currentReader.ScannerIDString));
                }
            }
        }

        /// <summary>
        /// Removes the templates from the reader
        /// </summary>
        /// <param name="userList">the template file names found in the reader</param>
        /// <returns></returns>
        private int RemReadTem(List<string> userList)
        {

            int outcome = -1;


            List<string> _userList = new List<string>();
            int removedCount = 0;
            int counter = 0;

            NewStatusSet status = null;

            //Remove all from reader
            if (AppConfig.RemoveUsersSigmaBatch == 0)
            {
                status = new NewStatusSet();
                ClearReader(0, userList);
                outcome = 1;
            }
            else // Removes templates per batch.
            {

                foreach (string item in userList)
                {
                    _userList.Add(item);
                    counter++;

                    // Once the batch fills up, those files are deleted and the counters are reset.
                    // A failure stops any further batches from running.
                    if (counter == AppConfig.RemoveUsersSigmaBatch)
                    {
                        status = new NewStatusSet();
                        ClearReader(counter, _userList);

                        // NewStatusSet always reports SUCCESS, so in practice this failure branch
                        // is never taken here.
                        if (status.GetGlobalStatus() == StatusValue.SUCCESS)
                        {
                            outcome = 1;
                            _userList.Clear();
                            removedCount += counter;
                            counter = 0;
                            Writelog.Log.add_log(string.Format("{0} removed", removedCount));
                        }
                        else
                        {
                            Writelog.Log.add_log(string.Format("Error occured"));
                            outcome = -1;
                            break;
                        }
                    }


                }


                // Deletes the leftover partial batch. For example, 7 files with a batch size of 3
                // give batches of 3 and 3, then a leftover of 1 handled here.
                if (counter < AppConfig.RemoveUsersSigmaBatch
                    && counter > 0)
                {
                    status = new NewStatusSet();
                    ClearReader(counter, _userList);

                    if (status.GetGlobalStatus() == StatusValue.SUCCESS)
                        outcome = 1;
                    else
                        outcome = -1;
                    removedCount += counter;
                }

                Writelog.Log.add_log(string.Format("Total records {0} saved to device", removedCount));
            }

            // status is set on every path that reaches this line: in the no-batch branch, in any
            // full batch, or in the leftover batch. An empty userList in batch mode leaves it
            // null.
            Writelog.Log.add_log("Operation result " + status.GetGlobalStatus().ToString());
            return outcome;
        }

        /// <summary>
        /// limit only decides whether counter is incremented, and counter is never read, so every
        /// file in collection is always deleted. A missing file is not an error for File.Delete.
        /// </summary>
        private void ClearReader(int limit, List<string> collection)
        {
            int counter = 0;
            foreach (var item in collection)
            {
                File.Delete(item);
                if (limit != 0)
                    counter++;
            }
        }




        /// <summary>
        /// Saves the list of file name files found in the specifed collection into the reader
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        private bool SaveUserListToReader(List<string> collection)
        {

            NewStatusSet status = new NewStatusSet();
            bool success = false;

            try
            {
                Writelog.Log.add_log("Saving users to reader");
                if (collection.Count() > 0)
                {
                    // With a batch size of 0, nothing is copied, and success depends only on the
                    // status.
                    if (AppConfig.AddUsersSigmaBatch == 0)
                    {
                        if (status.GetGlobalStatus() == StatusValue.SUCCESS || status.GetGlobalStatus() == StatusValue.WARNING)
                            success = true;
                    }

                    else
                    {
                        int counter = 0;
                        int savedCount = 0;

                        List<string> _collection = new List<string>();
                        foreach (var item in collection)
                        {
                            _collection.Add(item);
                            counter++;

                            // A full batch is copied, and then the running total is logged. On
                            // failure the loop stops, leaving earlier batches in the Reader
                            // folder.
                            if (counter == AppConfig.AddUsersSigmaBatch)
                            {
                                CopyToReader(_collection);

                                if (status.GetGlobalStatus() == StatusValue.SUCCESS || status.GetGlobalStatus() == StatusValue.WARNING)
                                {
                                    success = true;
                                    _collection.Clear();

                                    savedCount += counter;
                                    Writelog.Log.add_log(string.Format("{0} saved", savedCount));
                                    counter = 0;


                                }
                                else
                                {
                                    Writelog.Log.add_log(string.Format("Error occured: Total records {0} saved to device. Database proxy valid {1} - {2} - ", counter, currentReader.DatabaseProxy5G.IsValid(), status.GetGlobalStatus().ToString()));
                                    success = false;
                                    break;
                                }
                            }
                        }

                        // Copies the leftover files that did not fill a whole batch.
                        if (counter < AppConfig.AddUsersSigmaBatch && counter > 0)
                        {
                            CopyToReader(_collection);

                            if (status.GetGlobalStatus() == StatusValue.SUCCESS || status.GetGlobalStatus() == StatusValue.WARNING)
                                success = true;
                            else
                                success = false;


                            savedCount += counter;

                            Writelog.Log.add_log(string.Format("Total records {0} saved to device", savedCount));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log(string.Format("Error - {0}", ex.ToString()));
            }
            finally
            {
                // Runs even after an exception, and reports the number of unique ids now in the
                // Reader folder rather than the number of files copied.
                Writelog.Log.add_log(string.Format("Total records {0} saved to device. Database proxy valid {1} - {2}", GetReaderTemplateCount(), true, status.GetGlobalStatus().ToString()));
            }

            return success;
        }

        /// <summary>
        /// Sets the defaut reader configuration parameters
        /// </summary>
        /// <param name="key">the configuration key.</param>
        /// <param name="value">the configuration value.</param>
        /// <returns></returns>
        public override int SetDefaultConfigurations(string key, string value)
        {
            Writelog.Log.add_log("Mock SetDefaultConfigurations: key=" + key + " value=" + value);
            return 1;
        }

        /// <summary>
        /// Sets the reader password to an existing admin pin code.
        /// </summary>
        public override void SetDevicePassword()
        {
            Writelog.Log.add_log("Mock SetDevicePassword");
        }

        /// <summary>
        /// Sets the reader time and attendence mode.
        /// </summary>
        public override void SetTimeAttendence()
        {
            Writelog.Log.add_log("Mock SetTimeAttendence=" + currentReader.TaModeInt.ToString());
        }

        /// <summary>
        /// Sets the reader date and time.
        /// </summary>
        /// <param name="datetime">the new date and time</param>
        /// <returns></returns>
        public override int SetTimeDate(DateTime datetime)
        {
            Writelog.Log.add_log("Mock SetTimeDate=" + datetime.ToString());
            return 1;
        }

        /// <summary>
        /// Saves the template list to reader.
        /// </summary>
        /// <param name="data">the list of templates to store to reader</param>
        public override void StoreExportTemplateToReader(StoreTemplateLists data)
        {
            Scanner5GForReader.StoreExportTemplateToReader(data);
        }

        /// <summary>
        /// Copies the specifed files from the export folder to the reader folder.
        /// </summary>
        /// <param name="collection">the list of file names to be copied to the reader folder</param>
        private void CopyToReader(List<string> collection)
        {
            foreach (var item in collection)
            {
                // Each item is a bare file name joined directly to the folder path, so Paths must
                // return paths ending in a separator.
                string source = Paths.Export(currentReader.ScannerIDString) + item;
                string destination = Paths.Reader(currentReader.ScannerIDString) + item;
                // Overwrites any file of the same name already in the Reader folder.
                File.Copy(source, destination, true);
            }
        }

        /// <summary>
        /// This function gets the list of fingerprint in the modal
        /// </summary>
        /// <param name="templateIndexList">contains unique template userid and finger index</param>
        /// <param name="userList">Placeholder for the finger files name</param>
        /// <returns>instance of BasicFPList</returns>
        private BasicFPList Getfp(List<Template> templateIndexList, List<string> userList)
        {

            BasicFPList Filebiodata = new BasicFPList();
            try
            {
                foreach (var item in templateIndexList)
                {
                    BasicFP temp = new BasicFP();
                    // Version carries the file name "{TemplateId}_{FingerIndex}.pklite" rather
                    // than a version value.
                    temp.Version = string.Format("{0}_{1}{2}", item.TemplateId, item.FingerIndex, GetBiodataFormat());
                    Filebiodata.FpList.Add(temp);

                    // userList gets the same names in the same order as FpList.
                    userList.Add(temp.Version);
                }

            }
            catch
            (Exception ex)
            {
                // The log names the first template id in the list, whichever item failed.
                Writelog.Log.add_log(string.Format("[{0}] {1}", templateIndexList[0].TemplateId, ex.Message));
            }

            return Filebiodata;
        }

        /// <summary>
        /// This method updates the list of templates in the reader. 
        /// The caller has to make sure that no more than one template of that user is found in the reader
        /// </summary>
        /// <param name="readerList">the list to remove if exists in the server</param>
        /// <param name="serverTemplate">The container for the template retrieved from the server</param>
        public override void UpdateReaderList(List<Template> readerList, Template serverTemplate)
        {
            Scanner5GForReader.UpdateReaderList(readerList, serverTemplate);
        }

        /// <summary>
        /// Lists the user's finger files in the Reader folder, each with the access level of its template.
        /// </summary>
        public override List<UserTemplate> GetTemplateIndexesById(uint templateid)
        {
            List<UserTemplate> list = new List<UserTemplate>();
            var files = FolderTemplate.GetFolderTemplateList(Paths.Reader(currentReader.ScannerIDString), GetBiodataFormat(), GetBiodataType(), new Template() { TemplateId = templateid });
            foreach (var item in files)
            {
                string filePath = Paths.Reader(currentReader.ScannerIDString) + string.Format("{0}_{1}{2}", item.TemplateId, item.FingerIndex, GetBiodataFormat());
                BasicFP fp = HelperFunc.DeserializeFromBinary<BasicFP>(filePath.ConvertFromTem());
                int accessType = (int)fp.UserRole;
                list.Add(new UserTemplate() { TemplateId = item.TemplateId, FingerIndex = item.FingerIndex, BioDataType = item.BioDataType, UserAccessLevel = accessType, UserAccessString = SigmaAccessLevels.Get()[accessType] });
            }
            return list;
        }

        /// <summary>
        /// Hands on to Scanner5G, whose mock save copies the export files unchanged, then writes the
        /// new role into the user's files in the Reader folder, the mock's device.
        /// </summary>
        public override bool UpdateTemplateAccessLevel(UserTemplate selectedTemplate, List<Template> userTemplateList, int newRole)
        {
            if (!Scanner5GForReader.UpdateTemplateAccessLevel(selectedTemplate, userTemplateList, newRole))
                return false;
            string folder = Paths.Reader(currentReader.ScannerIDString);
            foreach (var item in FolderTemplate.GetFolderTemplateList(folder, GetBiodataFormat(), GetBiodataType(), selectedTemplate))
            {
                string filePath = folder + string.Format("{0}_{1}{2}", item.TemplateId, item.FingerIndex, GetBiodataFormat());
                BasicFP fp = HelperFunc.DeserializeFromBinary<BasicFP>(filePath.ConvertFromTem());
                fp.UserRole = (UserRights)newRole;
                HelperFunc.SerializeToBinary(fp).SaveTemplateToDisk(filePath);
            }
            return true;
        }

        #endregion
    }
}
