/*
 * Wraps one fingerprint reader's connection and its database, configuration and log proxies, all
 * stored on the shared ScannerObject, so the other methods work only after EstablishConnection has
 * filled them. EstablishConnection disposes any earlier proxies, connects a new Terminal and
 * creates the three proxies from it. The database methods read, build, find and remove user
 * records, where each record holds name, role and rule fields plus biometric data. Results come
 * back from the device as StatusSets, which are iterated for per-item logging and checked through
 * their global status. The configuration methods read or write registry keys, set the clock and
 * change the device password through the terminal.
 */
using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using dradavo.Desktop.FingerScanner.PPService;
using log4net;
using Ralsalio.ValsaRen.Maci;
using Status = Ralsalio.ValsaRen.Maci.Status;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{
    public class MA5GCommand
    {
        /// <summary>
        /// Shared with the caller: every method reads and replaces the proxies and the terminal on
        /// this object instead of keeping its own copies.
        /// </summary>
        private ScannerObject scanner = null;
        public MA5GCommand(ScannerObject currentReader)
        {
            this.scanner = currentReader;
        }
        /// <summary>
        /// Create a TCP connection with the reader
        /// </summary>
        public void EstablishConnection()
        {
            

            // Built from the scanner's address and port. A TypeInitializationException becomes a
            // generic exception. Any other exception thrown while building the parameters is not
            // caught here and leaves the method.
            ConnectionParameters conPara;
            try
            {
                //Create parameter TCP
                conPara = new TcpConnectionParameters(this.scanner.IpAddress, Convert.ToUInt16(this.scanner.Port));

            }
            catch (TypeInitializationException e)
            {

                Writelog.Log.add_log(e.ToString());
                throw new Exception("Parameters are not correct. Connection failed.");


            }

            // Created before the try block so that both catch handlers can dispose it, even when
            // it was never stored on the scanner.
            Terminal terminal = new Terminal();
            try
            {
                // This logs a proxy left from an earlier connection. That proxy and its terminal
                // are disposed here before new ones replace them.
                if ((this.scanner != null) && (this.scanner.DatabaseProxy5G != null) && (this.scanner.DatabaseProxy5G.IsValid()))
                {
                    Writelog.Log.add_log(string.Format("database proxy={0}", this.scanner.DatabaseProxy5G.IsValid()));

                }
                // Disposes and clears the earlier proxies and terminal first, so a reconnect
                // doesn't leave the old connection open alongside the new one.
                Clear_Resources();
                // With mock services enabled, Connect is skipped, but the timeout and the three
                // proxies are still set up from the unconnected terminal.
                if (!AppConfig.EnableMockServices)
                {
                    // A model string of exactly "2G" selects the Ethernet application protocol.
                    // Every other model, including an empty one, uses Tcp.
                    if (this.scanner.ScannerModel.Equals("2G") == true)
                        terminal.Connect(conPara, ApplicationProtocol.Ethernet);
                    else
                        terminal.Connect(conPara, ApplicationProtocol.Tcp);
                }
                // The 15000 ms timeout is set after connecting and before any proxy is created.
                terminal.SetTimeoutInMs(15000);
                this.scanner.DatabaseProxy5G = terminal.CreateDatabaseProxy(0);
                this.scanner.ConfigProxy5G = terminal.CreateConfigProxy();
                this.scanner.LogProxy5G = terminal.CreateLogProxy();
                // The terminal is stored last. If a proxy creation throws, Clear_Resources cannot
                // see the terminal yet, which is why each catch handler also disposes it directly.
                this.scanner.Terminal5GComms = terminal;
                
                // IsConnectionLive becomes true only after every proxy exists. Both failure paths
                // set it back to false instead of rethrowing, so callers must check this flag.
                this.scanner.IsConnectionLive = true;
                Writelog.Log.add_log(string.Format("Reader id {0} ({1}:{2})..Connected", this.scanner.ScannerIDString, this.scanner.IpAddress, this.scanner.Port));

            }
            catch (Ralsalio.ValsaRen.Maci.CommunicationException)
            {
                // Disposes any proxies that were created and stored before the failure, so no
                // partial connection stays on the scanner.
                Clear_Resources();
                terminal.Dispose();
                this.scanner.IsConnectionLive = false;
                Writelog.Log.add_log(string.Format("Reader id {0} ({1}:{2})..Connection Error", this.scanner.ScannerIDString, this.scanner.IpAddress, this.scanner.Port));
                
            }
            catch (Exception e)
            {
                Clear_Resources();
                terminal.Dispose();
                this.scanner.IsConnectionLive = false;

               Writelog.Log.add_log_basic(string.Format("Reader id {0} ({1}:{2})...Connection Error", this.scanner.ScannerIDString, this.scanner.IpAddress, this.scanner.Port),e);

            }

        }
        /// <summary>
        /// Disposes the log, database and config proxies before the terminal that created them.
        /// Each one is set to null, so a second call does nothing and later null checks see the
        /// connection as gone.
        /// </summary>
        private void Clear_Resources()
        {
            if (this.scanner != null && this.scanner.LogProxy5G != null)
            {
                this.scanner.LogProxy5G.Dispose();
                this.scanner.LogProxy5G = null;
            }
            if (this.scanner != null && this.scanner.DatabaseProxy5G != null)
            {
                this.scanner.DatabaseProxy5G.Dispose();
                this.scanner.DatabaseProxy5G = null;
            }
            if (this.scanner != null && this.scanner.ConfigProxy5G != null)
            {
                this.scanner.ConfigProxy5G.Dispose();
                this.scanner.ConfigProxy5G = null;
            }

            if (this.scanner != null && this.scanner.Terminal5GComms != null)
            {
                this.scanner.Terminal5GComms.Dispose();
                this.scanner.Terminal5GComms = null;
            }
        }
       
        public void ClearReader()
        {
            // Erases the whole user database on the device. It throws if no database proxy has
            // been created.
            this.scanner.DatabaseProxy5G.EraseDatabase();
        }
        public void CloseConnection()
        {
        }

        /// <summary>
        /// Retrieves the ids of all users stored in the device
        /// </summary>
        public List<Template> GetTemplateIdList()
        {
            // Builds one entry per user, not per finger, with FingerIndex -1 and the Sigma
            // template type. Only record ids are read, never biometric data.
            List<Template> list = new List<Template>();
            RecordSet userList = scanner.DatabaseProxy5G.RetrieveAllPublicFields(0);
            if (userList.Count() == 0)
                return list;

            var iter = userList.Iterator();
            while (iter.HasNext())
            {
                //retreive Record from the list
                Record userRecord = iter.Next();

                // Record ids must be numeric. An id that does not convert to uint throws, and
                // nothing in this method catches it.
                uint userId = Convert.ToUInt32(userRecord.GetRecordId());
                // Ids marked by the IsExclude extension are left out of the list.
                if (userId.IsExclude())
                    continue;
               

                Template temp = new Template();
                temp.TemplateId = userId;
                temp.FingerIndex = -1;
                temp.BioDataType = BioType.MaSigmaFPTemplate;
            
                list.Add(temp);
            }


            return list;
        }

        /// <summary>
        /// retrieves all users in the device
        /// </summary>
        /// <param name="userList">records to fill from the device</param>
        private void RetrieveUserRecords(Ralsalio.ValsaRen.Maci.RecordSet userList)
        {
            // The records in userList are filled in place by RetrieveUsers. Errors are only
            // logged, so the caller cannot tell success from failure here.
            List<Template> list = new List<Template>();

            try
            {
                StatusSet status = scanner.DatabaseProxy5G.RetrieveUsers(userList);   //retrieve user records from the device

                var iter = status.Iterator();
                while (iter.HasNext())
                {
                    Status st = iter.Next();
                    // Every status entry is logged with the "Error" label, whatever its value.
                    Writelog.Log.add_log(string.Format("Error Status id ({0}) value ({1})", st.GetIdentifier(), st.GetValue()));
                    
                }



                //check status
                StatusValue glstat = status.GetGlobalStatus();
                if (glstat != StatusValue.Success)
                {
                }
                else
                {
                    Writelog.Log.add_log("Operation result " + status.GetGlobalStatus().ToString());
                }
            }
            catch (Exception er)
            {
                Writelog.Log.add_log("Error: " + er.ToString());
            }
        }

        /// <summary>
        /// Find user in device by user id
        /// </summary>
        /// <param name="userid">id of the user to find</param>
        public Record FindUser(string userid)
        {



            try
            {


                // Sends a set holding one record with only the id, which RetrieveUsers then fills
                // from the device.
                RecordSet rc = new RecordSet();
                rc.Add(new Record(userid));
                StatusSet status = scanner.DatabaseProxy5G.RetrieveUsers(rc);   //retrieve user records from the device
                

                var iter = status.Iterator();
                while (iter.HasNext())
                {
                    Status st = iter.Next();
                    Writelog.Log.add_log(string.Format("Error Status id ({0}) value ({1})", st.GetIdentifier(), st.GetValue()));
                }



                //check status
                StatusValue glstat = status.GetGlobalStatus();
                if (glstat == StatusValue.Success)
                {

                    RecordSetIterator it = rc.Iterator();
                    while (it.HasNext())
                    {
                        Record record = it.Next();

                        // A non-numeric id throws here. The catch below turns that into a null
                        // result.
                        uint userId = Convert.ToUInt32(record.GetRecordId());
                        // Excluded ids are skipped, so FindUser returns null for them even when
                        // they exist on the device. FindUserExcluded skips this check.
                        if (userId.IsExclude())
                            continue;


                        // Exact string comparison. For example, a device id "42" matches userid
                        // "42" but not "042".
                        if (userid.Equals(record.GetRecordId()))
                            return record;
                    }
                }
                else
                {
                    Writelog.Log.add_log("Operation result " + status.GetGlobalStatus().ToString());
                }
           
            }
            catch (Exception er)
            {
                Writelog.Log.add_log("Error: " + er.ToString());
                
            }

            // Reached on a failed retrieval, on an exception, or when no record matched.
            return null;
        }

        /// <summary>
        /// Same retrieval as FindUser, but returns the first record in the set with no exclusion
        /// filter and no id comparison. It returns null only on a failed status or an exception.
        /// </summary>
        public Record FindUserExcluded(string userid)
        {
            try
            {


                RecordSet rc = new RecordSet();
                rc.Add(new Record(userid));
                StatusSet status = scanner.DatabaseProxy5G.RetrieveUsers(rc);   //retrieve user records from the device


                var iter = status.Iterator();
                while (iter.HasNext())
                {
                    Status st = iter.Next();
                    Writelog.Log.add_log(string.Format("Error Status id ({0}) value ({1})", st.GetIdentifier(), st.GetValue()));
                }



                //check status
                StatusValue glstat = status.GetGlobalStatus();
                if (glstat == StatusValue.Success)
                {

                    RecordSetIterator it = rc.Iterator();
                    while (it.HasNext())
                    {
                        return it.Next();
                    }
                }
                else
                {
                    Writelog.Log.add_log("Operation result " + status.GetGlobalStatus().ToString());
                }

            }
            catch (Exception er)
            {
                Writelog.Log.add_log("Error: " + er.ToString());

            }

            return null;
        }

        #region templates

        /// <summary>
        /// copy the finger print from the collection in FPServer
        /// </summary>
        /// <param name="fpList">the collection of templates to copy</param>
        /// <param name="userList">user record</param>
        public int BuildUserRecordList(PushPull.TemplateLogic.BasicFPList fpList, PPService.EmployeeRecord employeeRecord, string userid, Ralsalio.ValsaRen.Maci.RecordSet userList)
        {
            // Neither the success path nor the catch path changes this value. Whether a record was
            // added is seen only in userList.
            int nRet = -1;
            try
            {
                // Needs at least two templates in FpList. With fewer, the index throws, the catch
                // logs it and no record is added to userList.
                Ralsalio.ValsaRen.Maci.BioData bd1 = GetBioData(fpList.FpList[0]);
                Ralsalio.ValsaRen.Maci.BioData bd2 = GetBioData(fpList.FpList[1]);

                IRecord workUser = new Record();
                workUser.SetRecordId(userid);

                string firstName = employeeRecord.FirstName;
                string lastName = employeeRecord.LastName;
                // Both names are cut to 25 characters, which are UTF-16 units, not bytes. A name
                // with non-ASCII letters can still encode to more than 25 UTF-8 bytes.
                if (!string.IsNullOrEmpty(firstName) && firstName.Length > 25)
                {
                    firstName = string.IsNullOrEmpty(firstName) ? "" : firstName.Substring(0, 25);
                }
                if (!string.IsNullOrEmpty(lastName) && lastName.Length > 25)
                {
                    lastName = string.IsNullOrEmpty(lastName) ? "" : lastName.Substring(0, 25);
                }

                //store the name and save to device
                byte[] firstNameBytes = Encoding.UTF8.GetBytes(firstName);
                byte[] lastNameBytes = Encoding.UTF8.GetBytes(lastName);
                // The role comes only from the first template. The same field is decoded by
                // ConvertUserRights when records are read back.
                byte[] userRoleBytes = General.HelperFunc.MakeByteArrayFromInt((int)fpList.FpList[0].UserRole);


                workUser.SetUserDataField("first_name", firstNameBytes);
                workUser.SetUserDataField("name", lastNameBytes);
                workUser.SetUserDataField("user_role", userRoleBytes);

                // Each rule is set explicitly, so every uploaded user gets the same access rights,
                // whatever they are in FPServer.
                Ma5gUserAccessRule userRights = new Ma5gUserAccessRule();
                userRights.SetAllowBioSubstitution(false);//default
                userRights.SetControlCheckFingerBioControl(false);//default
                userRights.SetControlCheckPinControl(false);//default
                userRights.SetControlCheckUserAccessFaceAuthRule(UserAccessFaceAuthRuleType.DMC_CONTROL_CHECK_USER_ACCESS_RULE_OR);//default
                userRights.SetReferenceCheckSmartCard(true);//default
                userRights.SetReferenceCheckTerminal(true);//default
                userRights.SetTriggerCheckContactless(true);//default
                userRights.SetTriggerCheckExternalPort(true);//default
                userRights.SetTriggerCheckFingerBio(true);//default
                userRights.SetTriggerCheckKeyboard(true);//defautl
               
                ////(Will Not Accept Duplicate Templates)
                workUser.SetNoCheckOnTemplate(DuplicateTemplateDetection.Activate);
                
                //append record with user rights

                workUser.AddBioData(bd1);
                workUser.AddBioData(bd2);

                // The rule field is set through the concrete Record after the casts. The cast
                // holds because workUser was created as a Record.
                Record record = (Record)workUser;
                record.SetUserDataField("user_rule", userRights.Serialize());
                // The record is only queued in the caller's set here. Nothing is sent to the
                // device by this method.
                userList.Add(record);
            }
            catch (Exception er)
            {
                Writelog.Log.add_log(string.Format("Error - {0}", er.ToString()));
                return nRet;
            }
            return nRet;
        }

        /// <summary>
        /// Transforms template into a biodata
        /// </summary>
        /// <param name="fingertemplate">template to convert</param>
        private BioData GetBioData(PushPull.TemplateLogic.BasicFP fingertemplate)
        {
            try
            {

                ByteVector bv = new ByteVector();
                // Copies the template byte by byte into the device's ByteVector type.
                for (int k = 0; k < fingertemplate.TemplateBuffer.Length; k++)//store the template into a single byte array
                {
                    bv.Add(fingertemplate.TemplateBuffer[k]);
                }

                BioData bd = null;

                //convert the 5g template which is MA Bioferd
                if (fingertemplate.TemplateFormat == 0)
                {
                    // A TemplateFormat of 0 is sent as device format 204. Any other value is cast
                    // directly to BioDataFormat, so FPServer and device codes must agree for those
                    // values.
                    bd = new BioData(bv, (Ralsalio.ValsaRen.Maci.BioDataType)0, (Ralsalio.ValsaRen.Maci.BioDataFormat)(204), fingertemplate.FingerIndex);
                }
                else
                {
                    bd = new BioData(bv, (Ralsalio.ValsaRen.Maci.BioDataType)0, (Ralsalio.ValsaRen.Maci.BioDataFormat)(fingertemplate.TemplateFormat), fingertemplate.FingerIndex);
                }
                return bd;


            }
            catch (Exception er)
            {
                Writelog.Log.add_log(string.Format("Error: {0}", er.ToString()));
                // A null from here reaches AddBioData in BuildUserRecordList. What that call does
                // with null decides whether the record is still built.
                return null;
            }

        }
        #endregion

        /// <summary>
        /// works out what occured
        /// </summary>
        /// <param name="statset">status set to inspect</param>
        public void getStatusValues(StatusSet statset)
        {

            // Counts every entry, warnings included, so error numbers can skip. For example, a
            // warning followed by an error logs "Error #2".
            StatusSetIterator statsetIt = statset.Iterator();
            int errorNr = 0;
            while (statsetIt.HasNext())
            {

                errorNr++;
                Status curStatus = statsetIt.Next();
                StatusValue errCode = curStatus.GetValue();
                string errId = curStatus.GetIdentifier();

                bool isWarning = curStatus.IsWarning();
                bool isError = curStatus.IsError();
                if (isWarning)
                { }
                if (isError)
                {
                    Writelog.Log.add_log(string.Format("Error #{0}: {1} : {2}", errorNr.ToString(), errId, errCode.ToString()));
                }
            }
        }

        /// <summary>
        /// removes templates from the reader
        /// </summary>
        /// <param name="userList">ids of the users to remove</param>
        /// <returns>1 if the users were removed, -1 otherwise</returns>
        public int RemoveTemplateFromReader(StringVector userList)
        {
            int result = -1;

            StringVector partialUserList = new StringVector();
            int batchCount = 0;
            int usersRemoved = 0;

            // Holds the status of the last RemoveUsers call, which alone decides the final check
            // below.
            StatusSet status = null;

            // A batch size of 0, or an empty list, removes all users in a single call. Any other
            // size sends the users in groups of that size.
            if (AppConfig.RemoveUsersSigmaBatch == 0 || !userList.Any())
            {
                // A batch size of 0, or an empty list, sets result to 1 only provisionally. The
                // global status check below can still turn it into -1.
                status = scanner.DatabaseProxy5G.RemoveUsers(userList);
                result = 1;
            }
            else
            {

                // Example with batch size 3 and 7 ids: the loop sends two groups of 3, and the
                // remaining 1 goes in the call after the loop.
                foreach (string userId in userList)
                {
                    partialUserList.Add(userId);
                    batchCount++;

                    if (batchCount == AppConfig.RemoveUsersSigmaBatch)
                    {
                        status = scanner.DatabaseProxy5G.RemoveUsers(partialUserList);

                        if (status.GetGlobalStatus() == StatusValue.Success)
                        {
                            result = 1;
                            // The buffer is cleared only after a successful batch. A failed batch
                            // breaks out with its ids still buffered.
                            partialUserList.Clear();
                            usersRemoved = usersRemoved + batchCount;
                            batchCount = 0;

                            Writelog.Log.add_log(string.Format("{0} saved", usersRemoved));

                        }
                        else
                        {
                            Writelog.Log.add_log(string.Format("Error occured"));
                            result = -1;

                            // After a break, batchCount still equals the batch size, so the
                            // remainder condition below is false and no further call is made.
                            break;
                        }
                    }
                }

                // Sends the leftover ids when the list length is not a multiple of the batch size.
                if (batchCount < AppConfig.RemoveUsersSigmaBatch && batchCount > 0)
                {
                    status = scanner.DatabaseProxy5G.RemoveUsers(partialUserList);

                    if (status.GetGlobalStatus() == StatusValue.Success)
                    {
                        result = 1;
                        usersRemoved = usersRemoved + batchCount;
                    }
                    else
                        result = -1;
                }

                Writelog.Log.add_log(string.Format("Total records {0} saved to device", usersRemoved));
            }

            // A failed last call logs each per-user status and forces -1, even if earlier batches
            // succeeded. Those users stay removed.
            if (status.GetGlobalStatus() != StatusValue.Success)
            {
                StatusSetIterator iter = status.Iterator();
                while (iter.HasNext())
                {
                    Status st = iter.Next();
                    Writelog.Log.add_log(string.Format("Error removing user id: {0} code:value {1}", st.GetIdentifier(), st.GetValue()));

                }

                result = -1;
            }
            
            Writelog.Log.add_log("Operation result " + status.GetGlobalStatus().ToString());

            return result;
        }

        public List<UserTemplate> GetTemplateIndexesById(uint templateid)
        {
            List<UserTemplate> list = new List<UserTemplate>();
            // Looks the user up through FindUser, so excluded or missing ids give an empty list,
            // and lookup errors are swallowed there.
            Record r = FindUser(templateid.ToString());

            if (r != null)
            {
                uint userId = Convert.ToUInt32(r.GetRecordId());
                UserTemplate tmp = new UserTemplate();

                ByteVector bv = r.GetUserDataField("user_role");
                // Decodes the stored role byte. Exceptions from the decode or the level lookup are
                // not caught in this method.
                int accessType = (int)ConvertUserRights(bv);


                
                tmp.TemplateId = userId;
                tmp.FingerIndex = -1;
                tmp.BioDataType = BioType.MaSigmaFPTemplate;
                tmp.UserAccessLevel = accessType;
                // SigmaAccessLevels is indexed by the numeric value of the decoded rights.
                tmp.UserAccessString = SigmaAccessLevels.Get()[accessType];

                list.Add(tmp);
            }

            return list;
        }
        public int TotalUsers()
        {

            // The device count is cast to int.
            return (int)scanner.DatabaseProxy5G.GetUsedRecords();
        }


        public void SaveTemplateFromReaderToNew(RecordSet userlist, string path, string filetype)
        {

            try
            {

                // RetrieveUsers fills the caller's records in place. The loop below reads their
                // biometric data from that same set.
                StatusSet status = scanner.DatabaseProxy5G.RetrieveUsers(userlist);   //retrieve user records from the device

                var iter2 = status.Iterator();
                while (iter2.HasNext())
                {
                    Status st = iter2.Next();
                    Writelog.Log.add_log(string.Format("Error Status id ({0}) value ({1})", st.GetIdentifier(), st.GetValue()));
                }
                string indexString = null;

                //check status
                StatusValue glstat = status.GetGlobalStatus();
                if (glstat == StatusValue.Success)
                {

                    // Writes one file per template per user. The templates of earlier users stay
                    // on disk if a later user fails.
                    RecordSetIterator record_iter = userlist.Iterator();
                    while (record_iter.HasNext())
                    {
                        var user = record_iter.Next();
                        uint totalTemplates = user.GetBioDataListSize();
                        for (uint index = 0; index < totalTemplates; index++)
                        {
                            // get a byte array,index and the template format
                            byte[] bytearray = null;
                            BasicFP bFP = new BasicFP();
                            BioData bdta = null;
                            bdta = user.GetBioData(index);
                            if (bdta != null)
                            {
                                //store template type
                                try
                                {
                                    // A role field that cannot be read or decoded falls back to
                                    // NoAdminRights instead of skipping the template.
                                    bFP.UserRole = ConvertUserRights(user.GetUserDataField("user_role"));
                                }
                                catch(Exception ex)
                                {
                                    bFP.UserRole = UserRights.NoAdminRights;
                                }
                                int fingerIndex = (int)bdta.GetIdentifier();
                                bFP.FingerIndex = bdta.GetIdentifier();
                                bFP.TemplateBuffer = bdta.GetData().ToArray<byte>();
                                bFP.TemplateFormat = (int)bdta.GetFormat();

                                bytearray = HelperFunc.SerializeToBinary<BasicFP>(bFP);
                                if (bytearray != null)
                                {

                                    // The path is concatenated directly, so it must end with a
                                    // separator. For example, path "C:\t\", id "42", finger 1 and
                                    // filetype ".tpl" give "C:\t\42_1.tpl".
                                    string fname = string.Format("{0}{1}_{2}{3}", path, user.GetRecordId(), fingerIndex, filetype);
                                    Extension.Methods.Extensions.SaveTemplateToDisk(bytearray, fname);
                                    // Prepends each index, so indices 0 and then 1 log as "1,0,".
                                    // The value starts as null for the first user and is reset to
                                    // empty after each user.
                                    indexString = fingerIndex.ToString() + ","+ indexString;

                                }
                                else
                                    General.Writelog.Log.add_log("Error saving template for user " + user.GetRecordId());
                            }
                            else
                            {
                                General.Writelog.Log.add_log("Error retrieving templates.");
                            }
                        }
                  
                        General.Writelog.Log.add_log(string.Format("Id:{0} Index: {1} {2}", user.GetRecordId(), indexString, status.GetGlobalStatus().ToString()));
                        indexString = "";

                    }
                }
                else
                {
                    //retrieve individual status
                    var iter = status.Iterator();
                    while (iter.HasNext())
                    {
                        Status st = iter.Next();
                        General.Writelog.Log.add_log(string.Format("Error retrieving template for user id: {0} code:value {1}", st.GetIdentifier(), st.GetValue()));

                    }

                    General.Writelog.Log.add_log("Operation result " + status.GetGlobalStatus().ToString());
                }
            }
            catch (Exception er)
            {
                // Any exception, including a failed file write, ends processing for all remaining
                // users and is only logged.
                General.Writelog.Log.add_log("Error: " + er.ToString());

            }
        }

        /// <summary>
        /// Converts the 5g user right to fingerscanner user rights
        /// </summary>
        /// <param name="role">user role field read from the device</param>
        private UserRights ConvertUserRights(ByteVector role)
        {
            // Only the last byte of the field survives the loop, converted to its decimal text.
            // For example, bytes {0,0,0,2} give "2". An empty field leaves the string empty before
            // GetUserRights is called.
            string rights = string.Empty;
            foreach (byte b in role)
            {
                rights = Convert.ToString(b);
            }
            return rights.GetUserRights();
        }

        /// <summary>
        /// Gets a numeric configuration value from the reader
        /// </summary>
        /// <param name="config">registry key to read</param>
        /// <returns>the value, or -1 on error</returns>
        public int GetReaderConfig(string config)
        {
            try
            {
                Ralsalio.ValsaRen.Maci.ParameterSet pParameterSet = new Ralsalio.ValsaRen.Maci.ParameterSet();
                // Reads every registry key into the set and then picks out one. The returned
                // StatusSet is not checked.
                StatusSet ps = this.scanner.ConfigProxy5G.RetrieveAllRegistryKeys(pParameterSet);
                // A missing key or non-numeric value is caught and reported as -1, which cannot be
                // told apart from a stored value of -1.
                return Convert.ToInt32(pParameterSet.GetParameter(config));
            }
            catch (Exception er)
            {
                Writelog.Log.add_log("Exception occured: " + er.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Sets a configuration on the reader
        /// </summary>
        /// <param name="key">registry key to set</param>
        /// <param name="value">value to store</param>
        public int SetReaderConfig(string key, string value)
        {

            Ralsalio.ValsaRen.Maci.ParameterSet pParameterSet = new Ralsalio.ValsaRen.Maci.ParameterSet();
            Ralsalio.ValsaRen.Maci.Parameter p = new Ralsalio.ValsaRen.Maci.Parameter(key, value);

            pParameterSet.Add(p);

            // Returns 1 or -1 from the global status. Exceptions are not caught here, so a missing
            // config proxy throws to the caller.
            Ralsalio.ValsaRen.Maci.StatusSet status = this.scanner.ConfigProxy5G.SendParameterSet(pParameterSet);
            if (status.GetGlobalStatus() == StatusValue.Success)
            {
                return 1;
            }
            else
                 return -1;
        }

        /// <summary>
        /// sets the time of the reader
        /// </summary>
        /// <param name="dateTime">date and time to set</param>
        public int SetReaderTimeDate(DateTime dateTime)
        {
            try
            {
                // Logging the current clock is optional. A failure here is logged and the update
                // still runs.
                Ralsalio.ValsaRen.Maci.DateTimeSettings currentDateTimeSettings = this.scanner.ConfigProxy5G.RetrieveLocalDateTimeSettings();
                Writelog.Log.add_log("Clocks current timestamp:" + currentDateTimeSettings.GetDateTime());
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log("" + ex.ToString());
            }
            Ralsalio.ValsaRen.Maci.DateTimeSettings newDateTimeSettings = new Ralsalio.ValsaRen.Maci.DateTimeSettings();
            // Formats the time as eight date digits, a literal T and six 24-hour time digits, for
            // example "yyyyMMdd" then "T" then "HHmmss". The Kind of dateTime is not converted, so
            // the value is sent as given.
            var dt = dateTime.ToString("yyyyMMddTHHmmss");
            newDateTimeSettings.SetDateTime(dt);
            // The update result is not checked, so the method returns 1 unless this call throws.
            this.scanner.ConfigProxy5G.UpdateLocalDateTimeSettings(newDateTimeSettings);

            return 1;
        }

        /// <summary>
        /// Sets the password in a device
        /// </summary>
        /// <param name="pin">new password</param>
        public void SetDevicePin(string pin)
        {
            // Resets password slot 0 before changing it, then passes a fixed literal as the
            // current password with the new pin. The order of these two calls is kept as written.
            // A missing terminal throws here.
            var cmd = scanner.Terminal5GComms.CreateKeyManagementSystem();
            cmd.ResetPassword(0);
            cmd.ChangePassword(0, "12345", pin);
        }

    }
}
