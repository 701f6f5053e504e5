/*
 * Carries out template and settings work for one reader model by forwarding each request to a
 * command object bound to currentReader. Template reads, writes and removals first call
 * OpenConnection, which builds that object on first use and reopens it when the reader's comms
 * handle has been cleared. Template files sit on disk as "{id}_{finger}.tem" in per-scanner
 * export, new and disabled folders, and the methods move data between those folders and the
 * reader. Templates are matched by id plus finger index throughout. Lists passed in as readerList
 * are edited in place to mirror what the reader confirmed. Pushes from the export folder set
 * PerformPushPull.IsReaderTemplateNeedUpdateWms.
 */
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using dradavo.Desktop.FingerScanner.BLL.Extension.Methods;
using static dradavo.Desktop.FingerScanner.BLL.General.Writelog;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using dradavo.Desktop.FingerScanner.PPService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

//Morpher RalsalioSmart(TM) 4G model commands list class
public class Scanner4G : Scanner
{
    /// <summary>
    /// Null until the first OpenConnection and again after ClearCommand; the next OpenConnection
    /// then builds a fresh instance for currentReader.
    /// </summary>
    Ralsalio4GCommand command = null;

    public Scanner4G()
    {
        // Installs the 4G time-log behaviour through the base class's SetTimeLogBehaviour.
        SetTimeLogBehaviour(new TimeLogBehaviour4G());
    }
    
    /// <summary>
    /// The first call creates the command, opens it and returns. Later calls reopen only when
    /// currentReader.Terminal4GComms is IntPtr.Zero, so a handle that is already set is left alone.
    /// </summary>
    public override void OpenConnection()
    {
        if (command == null)
        {
            command = new Ralsalio4GCommand(currentReader);
            command.OpenConnection();
            return;
        }
        if (currentReader.Terminal4GComms == IntPtr.Zero)
        {
            command.OpenConnection();
        }
    }

    public override List<Template> GetTemplateIdListFromReader()
    {
        OpenConnection();
        return command.GetTemplatesIdList();   
    }

   
    public override string GetErrorMessage(int errorCode)
    {
        OpenConnection();
        return command.GetErrorMessage(errorCode);
    }
   
    /// <summary>
    /// With clearAllReaderTemp set, wipes the reader but keeps the templates whose ids are on the
    /// exclusion list. Otherwise it removes each listed template one at a time. A null
    /// templateToRemoveList with clearAllReaderTemp false does nothing.
    /// </summary>
    public override void RemoveReaderTemplate(List<Template> templateToRemoveList, List<Template> readerList, bool clearAllReaderTemp)
    {
        //Open Connection
        OpenConnection();

        //Clear all reader templates
        if (clearAllReaderTemp)
        {           
            // Holds the excluded templates read off the reader so they survive the ClearReader
            // call below.
            List<byte[]> excludeTempList = new List<byte[]>();

            // GetList fills TemplateExclusion.List, which the loop reads next.
            TemplateExclusion.GetList();
            Log.add_log("Retrieve excluded");
            foreach (uint id in TemplateExclusion.List)
            {
                try
                {
                    // Only finger index 0 is fetched for each excluded id. An id with no template
                    // there throws, is logged and skipped, and so is not restored.
                    byte[] bytetemp = RetrieveTemplateFromReader(id, 0);
                    excludeTempList.Add(bytetemp);                        
                }
                catch (Exception)
                {
                    Log.add_log("template not found id=" + id.ToString());
                }
            }            

            Log.add_log("Clear All");
            // From here the reader and readerList are both empty until the excluded templates are
            // pushed back. The pushed-back ones are not added to readerList.
            command.ClearReader();
            readerList.Clear();
            Log.add_log("Clear reader...OK");

            //Store back the exclusion list
            Log.add_log("Store exclusion list to reader");
            foreach (var template in excludeTempList)
                command.PushTemplateToReader(template);                
        }
        //Remove a corrupt/failed template
        else if (templateToRemoveList != null)
            Array.ForEach(templateToRemoveList.ToArray(), templateToDelete =>
            {
                {
                    // Array.ForEach walks a ToArray snapshot, so templateToRemoveList may be the
                    // same list as readerList and still be edited inside the loop;
                    // UpdateTemplateAccessLevel relies on this. Each template is removed with
                    // one-element id and finger arrays and a count of 1.
                    uint[] templateidarray = new uint[1] { templateToDelete.TemplateId };
                    int[] fingerindexarray = new int[1] { templateToDelete.FingerIndex };
                    // A negative return means failure; readerList then keeps that template and the
                    // loop moves on.
                    int call = command.RemoveTemplateFromReader(templateidarray, fingerindexarray, 1);
                    //Failed, show the reason
                    if (call < 0)
                    {
                        string err = GetErrorMessage(call);
                        Log.add_log(String.Format("Error: {0} removing {1}_{2}", err, templateToDelete.TemplateId, templateToDelete.FingerIndex));
                    }      
                    //Success, removed
                    else
                    {                        
                        // Drops every reader entry with the same id and finger, so duplicates go
                        // too.
                        readerList.RemoveAll(readerTemplate => readerTemplate.TemplateId == templateToDelete.TemplateId && readerTemplate.FingerIndex == templateToDelete.FingerIndex);
                        Log.add_log(String.Format("{0}_{1} removed", templateToDelete.TemplateId, templateToDelete.FingerIndex));
                    }                         
                }
            });
    }

    public override List<UserTemplate> GetTemplateIndexesById(uint templateid)
    {
        OpenConnection();
        return command.GetTemplatesById(templateid);
    }
    
    public override int GetReaderTemplateCount()
    {
        OpenConnection();
        return command.GetTotalReaderTemplate();
    }

    //Retrival of template from the reader through the ID generated
    private byte[] RetrieveTemplateFromReader(uint id, int index)
    {
        OpenConnection();
        return command.RetrieveTemplateFromReader(id, index);
    }

    /// <summary>
    /// Used as the extension when building template file names; for example, id 12 with finger 3
    /// gives "12_3.tem".
    /// </summary>
    public override string GetBiodataFormat()
    {
        return ".tem";
    }

    public override BioType GetBiodataType()
    {
        return BioType.FingerPrintTemplate;
    }

    /// <summary>
    /// Pushes the export-folder templates the reader lacks, then hands those rejected with -28 to
    /// StoreMismatchTemplateToReader for removal and re-push. For example, with 5 export entries, 2
    /// already on the reader, 1 with no file, 1 rejected with -28 and 1 accepted, it logs "5
    /// templates ... Store 1 templates" and passes one template on.
    /// </summary>
    public override void StoreExportTemplateToReader(StoreTemplateLists data)
    {
        List<Template> mismatchedList = new List<Template>();

        Log.add_log("Store templates on the reader from export folder.");
        int templateCount = 0;

        //Open connection
        OpenConnection();

        //Store all the templates ion the export folder to the reader
        foreach(Template exporttemplate in data.ExportFolderList)
        {
            //Check if the template is already in the reader templates
            bool existInReader = data.ReaderTemplateList.Exists(readerTemplate => readerTemplate.TemplateId == exporttemplate.TemplateId && readerTemplate.FingerIndex == exporttemplate.FingerIndex);
            // Presence is judged from data.ReaderTemplateList by id and finger, not by asking the
            // reader again.
            if (existInReader)
            {
                continue;
            }
            //store to reader            
            string templatefile = string.Format(@"{0}\{1}_{2}{3}", Paths.Export(currentReader.ScannerIDString), exporttemplate.TemplateId, exporttemplate.FingerIndex, GetBiodataFormat());
            // A null result means the file could not be read, and the template is skipped without
            // a push.
            byte[] temparray = templatefile.ConvertFromTem();

            if (temparray == null)
            {
                Log.add_log(string.Format("Failed storing template {0}_{1} to the reader. Exported file path not found.", exporttemplate.TemplateId, exporttemplate.FingerIndex));
                continue;
            }
            Log.add_log(String.Format("{0}_{1}", exporttemplate.TemplateId, exporttemplate.FingerIndex));
            // Negative results are failures; only non-negative results add to templateCount.
            int call = command.PushTemplateToReader(temparray);
            //Failed, show the reason
            if (call < 0)
            {
                string err = GetErrorMessage(call);
                //Mismatched
                if (call == -28)
                {
                    // The code treats -28 as an admin-level mismatch, and these templates are
                    // retried afterwards instead of only being logged.
                    Log.add_log(string.Format("Template{0}_{1} mismatched. Admin level different.", exporttemplate.TemplateId, exporttemplate.FingerIndex));
                    mismatchedList.Add(exporttemplate);
                }
                else
                {
                    Log.add_log(String.Format("error: {0}", err));
                }
            }
            else templateCount++;

            // Set after every push attempt, whether it failed or not; templates skipped before the
            // push do not set it.
            PerformPushPull.IsReaderTemplateNeedUpdateWms = true;
        }

        Log.add_log(string.Format("{0} templates in export folder. Store {1} templates to reader.", data.ExportFolderList.Count, templateCount));

        //Remove mismatched templates from the reader list
        StoreMismatchTemplateToReader(data.ReaderTemplateList, mismatchedList, command);
    }

    /// <summary>
    /// Clears every reader template that shares an id with a mismatched one, moves the export files
    /// of the other fingers to the disabled folder, then pushes the mismatched templates again from
    /// the export folder. For example, a mismatched 7_1 with 7_0 and 7_1 on the reader removes
    /// both, moves 7_0.tem to disabled and re-pushes 7_1.tem. The command parameter shadows the
    /// field.
    /// </summary>
    private void StoreMismatchTemplateToReader(List<Template> readerTemplateList, List<Template> mismatchedList, Ralsalio4GCommand command)
    {
        //Open connection
        OpenConnection();

        Log.add_log(string.Format("Total {0} templates mismatched.", mismatchedList.Count));

        // Nothing more to do when no push came back with -28; the zero count is still logged
        // above.
        if (mismatchedList.Count == 0) return;

        List<Template> mismatchedInReader = new List<Template>();
              
        //Compare reader list and mismatched list to find matching items then concat back to readerList
        foreach (Template mismatchedTemplate in mismatchedList)
        {
            // Matches on id alone, so all fingers of that user are gathered. If two mismatched
            // templates share an id, the same reader entries are added twice.
            List<Template> sameIdInReader = readerTemplateList.FindAll(record => record.TemplateId == mismatchedTemplate.TemplateId);
            if (sameIdInReader.Count > 0)
                mismatchedInReader.AddRange(sameIdInReader);
        }

        #region Remove mismatched templates

        Log.add_log(string.Format("Removing mismatched template total {0} from the reader.", mismatchedInReader.Count));

        //Delete all reader mismatched templates by ids
        RemoveReaderTemplate(mismatchedInReader, readerTemplateList, false);

        //Repair the corrupt templates in the export folder and move to disabled folder
        //Move
        foreach (Template readerMismatch in mismatchedInReader)
        {
            //if exists in mismatchedList, then will be stored again in next step.
            if (mismatchedList.Exists(record => record.TemplateId == readerMismatch.TemplateId && record.FingerIndex == readerMismatch.FingerIndex))
            {
                // Mismatched templates keep their export file, because the next region pushes them
                // again from there.
                continue;
            }
            //Move
            string filename = string.Format("{0}_{1}{2}", readerMismatch.TemplateId, readerMismatch.FingerIndex, GetBiodataFormat());
            string sourceexport = Paths.Export(currentReader.ScannerIDString) + filename;
            string filedir = Paths.Disabled(currentReader.ScannerIDString) + filename;
            sourceexport.MoveFile(filedir, true);
            Log.add_log(String.Format("Template {0}. Moving to disabled folder.", filename));
        }
        #endregion

        #region Store mismatched templates again
        //Store mismatched template to the reader once again
        foreach (Template mismatch in mismatchedList)
        {
            //Go to export folder
            string templatefile = string.Format(@"{0}\{1}_{2}{3}", Paths.Export(currentReader.ScannerIDString), mismatch.TemplateId, mismatch.FingerIndex, GetBiodataFormat());
            byte[] idToTemplateByteArray = templatefile.ConvertFromTem();
            if (idToTemplateByteArray == null)
            {
                Log.add_log(string.Format("Failed storing template {0}_{1} to the reader. Exported file path not found.", mismatch.TemplateId, mismatch.FingerIndex));
                continue;
            }

            Log.add_log(String.Format("Storing mismatched template {0}_{1} to the reader.", mismatch.TemplateId, mismatch.FingerIndex));
            //Push to reader
            int call = command.PushTemplateToReader(idToTemplateByteArray);
            //Failed
            if (call < 0)
            {
                string err = GetErrorMessage(call);
                Log.add_log(String.Format("Storing template error: {0}", err));
                MoveTemplate moveTemplate = new MoveTemplate();
                moveTemplate.ExportToDisabled(mismatchedList, currentReader.ScannerIDString, GetBiodataFormat());
            }
            //Success
            else Log.add_log(String.Format("Storing mismatched template {0}_{1} successfully.", mismatch.TemplateId, mismatch.FingerIndex));
            //Trigger update
            PerformPushPull.IsReaderTemplateNeedUpdateWms = true;
        }
        #endregion
    }

    /// <summary>
    /// Does nothing when the command was never created. The instance is kept, so a later
    /// OpenConnection reuses it.
    /// </summary>
    public override void CloseConnection()
    {
        if (command != null)
            command.CloseConnection(currentReader);
    }

    /// <summary>
    /// Uses a separate command built without a reader, so it needs no open connection.
    /// </summary>
    public override Dictionary<int, string> GetAccessLevels()
    {
        return new Ralsalio4GCommand().GetLevels();
    }

    /// <summary>
    /// Rewrites one template's admin level. It reads the template's raw form, removes all of the
    /// user's templates from the reader, moves the selected one's export file to disabled, sets
    /// admin_level and pushes the result. Only the rewritten selected template goes back. Returns
    /// true only when the push returns 1.
    /// </summary>
    public override bool UpdateTemplateAccessLevel(UserTemplate selectedTemplate, List<Template> userTemplateList, int newRights)
    {
        //Open Connection
        OpenConnection();

        //Retrieve template raw data
        BII_Template template = new BII_Template();
        Log.add_log(string.Format("Retrieving {0}_{1} from reader {2}.", selectedTemplate.TemplateId, selectedTemplate.FingerIndex, currentReader.ScannerIDString));
        // A return of 1 means success; any other value stops here before anything is removed.
        int call = command.RetrieveRawTemplateFromReader(selectedTemplate.TemplateId, selectedTemplate.FingerIndex, ref template);
        //Failed
        if (call != 1)
        {
            Log.add_log(string.Format("Template{0}_{1} retrieved from reader {2}...Error code {3}", selectedTemplate.TemplateId, selectedTemplate.FingerIndex, currentReader.ScannerIDString, call));
            Log.add_log("Error occured: Selected template cannot be retrieved from the reader.");
            return false;
        }
        //Success
        Log.add_log(string.Format("Template{0}_{1} retrieved from reader {2}...OK", selectedTemplate.TemplateId, selectedTemplate.FingerIndex, currentReader.ScannerIDString));

        //Remove all existing templates
        Log.add_log(string.Format("Removing total {0} template from reader.", userTemplateList.Count));
        // The same list is passed as both arguments. RemoveReaderTemplate iterates a snapshot, so
        // removed entries drop out of userTemplateList as it goes.
        RemoveReaderTemplate(userTemplateList, userTemplateList, false);

        //Backup Export folder
        MoveTemplate moveTemplate = new MoveTemplate();
        moveTemplate.ExportToDisabled(new List<Template>() { selectedTemplate }, currentReader.ScannerIDString, GetBiodataFormat());

        //Update the access level in the template
        Log.add_log("Updating user access level");
        // Convert.ToByte throws OverflowException for newRights outside 0 to 255. By then the
        // user's templates are already off the reader.
        template.admin_level = Convert.ToByte(newRights);
        // A null result returns false with the old templates already removed and the export file
        // already moved.
        byte[] templatetopush = command.ConvertToByte(template);
        //Failed conversion
        if (templatetopush == null)
        {
            Log.add_log(string.Format("Failed template {0}_{1} conversion.", selectedTemplate.TemplateId, selectedTemplate.FingerIndex));
            return false;
        }

        //Push 
        int result = -1;
        try
        {
            // An exception leaves result at -1, so the method returns false.
            result = command.PushTemplateToReader(templatetopush);
        }
        catch (Exception pushTempEx)
        {
            Log.add_log(string.Format("Failed storing template {0}_{1} to the reader.\r\n{2}", selectedTemplate.TemplateId, selectedTemplate.FingerIndex, pushTempEx.ToString()));
        }

        if (result != 1) return false;
        return true;
    }

    /// <summary>
    /// Parses value as an integer and sends it through SetTnA. A parse error, or a call made while
    /// no command exists yet, is caught and logged, and -1 is returned. No connection is opened
    /// here.
    /// </summary>
    public override int SetDefaultConfigurations(string key, string value)
    {
        int call = -1;
        try
        {
            call = command.SetTnA(Convert.ToInt32(value));
        }
        catch (Exception ex)
        {
            Log.add_log_basic("Error occured:", ex);
        }
        return call;
    }

    /// <summary>
    /// Returns the reader's result, or -1 if the call throws; as above, no connection is opened
    /// here.
    /// </summary>
    public override int SetTimeDate(DateTime datetime)
    {
        int call = -1;
        try
        {
            call = command.SetReaderTimeDate(datetime);
        }
        catch (Exception ex)
        {
            Log.add_log(string.Format("Error occured:{0}", ex.ToString()));
        }
        return call;
    }

    /// <summary>
    /// Downloads reader templates that have no file in either the new or the export folder into the
    /// new folder, and returns how many were saved. For example, a reader holding 3_0, 3_1 and 4_0,
    /// with 3_0.tem already in export, gives 2.
    /// </summary>
    public override int CheckTemplateExportNewFolder(List<Template> readerList)
    {
        int recordCount = 0;
        foreach (Template temp in readerList)
        {
            string newdir = Paths.New(currentReader.ScannerIDString) + string.Format(@"{0}_{1}{2}", temp.TemplateId, temp.FingerIndex, GetBiodataFormat());
            string exportdir = Paths.Export(currentReader.ScannerIDString) + string.Format(@"{0}_{1}{2}", temp.TemplateId, temp.FingerIndex, GetBiodataFormat());

            if (!File.Exists(newdir) && !File.Exists(exportdir))
            {
                // Fetched by the template's own finger index, unlike the exclusion backup, which
                // always asks for index 0.
                byte[] arraytemp = RetrieveTemplateFromReader(temp.TemplateId, temp.FingerIndex);
                arraytemp.SaveTemplateToDisk(temp.TemplateId, temp.FingerIndex, newdir);
                Log.add_log(String.Format("{0}_{1}", temp.TemplateId, temp.FingerIndex));
                recordCount++;
            }                
        }
        return recordCount;
    }

    /// <summary>
    /// Returns copies of the export entries that have no reader entry with the same id and finger
    /// and a BioDataType equal to templateType. The export entry's own BioDataType is copied, not
    /// compared.
    /// </summary>
    public override List<Template> CompareList(List<Template> exportList, List<Template> readerList, BioType templateType)
    {
        List<Template> createList = new List<Template>();
        foreach (Template exportFolderTemplate in exportList)
        {
            bool exists = readerList.Exists(record => record.TemplateId == exportFolderTemplate.TemplateId && record.FingerIndex == exportFolderTemplate.FingerIndex && record.BioDataType == templateType);
            if (exists) continue;
            createList.Add(new Template() { BioDataType = exportFolderTemplate.BioDataType, TemplateId = exportFolderTemplate.TemplateId, FingerIndex = exportFolderTemplate.FingerIndex }); 
        }
        return createList;
    }

    /// <summary>
    /// TaModeInt 1 sends SetTnA(2), 0 sends SetTnA(0), and any other value only logs, with call
    /// still at -1 in that message.
    /// </summary>
    public override void SetTimeAttendence()
    {
        //In TA mode enabled, the 4G template does not function to recognize a user invalid. 
        //This is the only working mode to match.
        int call = -1;
        try
        {
            if (currentReader.TaModeInt == 1)
            {
                call = command.SetTnA(2);
            }
            else if (currentReader.TaModeInt == 0)
            {
                call = command.SetTnA(0);
            }
            else
            {
                Log.add_log("Cannot find time and attendance setting. Call result " + call.ToString());
            }
        }
        catch (Exception ex)
        {
            Log.add_log(string.Format("Error occured:{0} Call result {1}", ex.ToString(), call));
        }
    }

    /// <summary>
    /// Sends currentReader.AdminPin; any exception is logged and not rethrown.
    /// </summary>
    public override void SetDevicePassword()
    {
        int call = -1;
        try
        {
            call = command.SetDevicePassword(currentReader.AdminPin);
        }
        catch (Exception ex)
        {
            Log.add_log_basic("Error occured:", ex);
        }
    }    

    /// <summary>
    /// Forgets the command so that the next OpenConnection builds and opens a new one.
    /// </summary>
    public override void ClearCommand()
    {
        command = null;
    }

    /// <summary>
    /// Removes every entry with the server template's id and finger, duplicates included.
    /// </summary>
    public override void UpdateReaderList(List<Template> readerList, Template serverTemplate)
    {
        readerList.RemoveAll(readerTemplate => readerTemplate.TemplateId == serverTemplate.TemplateId && readerTemplate.FingerIndex == serverTemplate.FingerIndex);        
    }
}
