/*
 * Declares the abstract reader that concrete scanner types extend, along with the device
 * operations they must supply. Transaction log retrieval uses an injected IScannerTimeLog
 * strategy: SetTimeLogBehaviour stores it, and PerformGetTimeLog passes currentReader to it and
 * returns the file path it produces. When no strategy is set and mock services are enabled,
 * PerformGetTimeLog builds an outbox file name itself. Either way, currentReader must be assigned
 * first.
 */
using System;
using System.Collections.Generic;
using dradavo.Desktop.FingerScanner.PPService;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using System.Windows.Forms;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using dradavo.Desktop.FingerScanner.BLL.Timelog;

namespace dradavo.Desktop.FingerScanner.BLL.Abstract
{
    public abstract class  Scanner
    {
        /// <summary>
        /// Sets time log retreiving behaviour
        /// </summary>
        /// <param name="timelog">Timelog service</param>
        public void SetTimeLogBehaviour(IScannerTimeLog timelog)
        {
            // Replaces any earlier strategy, and later PerformGetTimeLog calls use this one.
            timeLogBehaviour = timelog;
        }
        /// <summary>
        /// Get the timelog to the reader
        /// </summary>
        /// <returns>The file path of created log file</returns>
        public string PerformGetTimeLog()
        {
            //if its null and its in mock mode, then the find the path for file
            if (timeLogBehaviour == null && AppConfig.EnableMockServices)
            { 
                // The date parts are zero-padded (yyyyMMddHHmmss), as for the readers' own logs.
                return Paths.Outbox() + string.Format("{0}_syrovexlog_{1:D4}{2:D2}{3:D2}{4:D2}{5:D2}{6:D2}.dat", 
                    currentReader.ScannerIDString, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            }
            else
                return timeLogBehaviour.GetTransactionLog(currentReader);

        }


        /// <summary>
        /// Implementations supply the device work below; OpenConnection and CloseConnection bracket
        /// the other calls, as UpdateReaderConfigs.TryUpdate opens first and closes in a finally
        /// block.
        /// </summary>
        public abstract void OpenConnection();
        public abstract void CloseConnection();
        public abstract List<Template> GetTemplateIdListFromReader();
        public abstract string GetErrorMessage(int errorCode);
        public abstract void RemoveReaderTemplate(List<Template> list, List<Template> readerList, bool clearAllReaderTemp);
        public abstract List<UserTemplate> GetTemplateIndexesById(uint templateid);
        public abstract int GetReaderTemplateCount();
        public abstract string GetBiodataFormat();
        public abstract void StoreExportTemplateToReader(StoreTemplateLists data);
        public abstract BioType GetBiodataType();
        public abstract Dictionary<int, string> GetAccessLevels();       

        public abstract bool UpdateTemplateAccessLevel(UserTemplate selectedTemplate, List<Template> userTemplateList, int newRole );
        public abstract int SetDefaultConfigurations(string key, string value);
        public abstract int SetTimeDate(DateTime datetime);
        public abstract void SetTimeAttendence();
        public abstract void SetDevicePassword();
        public abstract int CheckTemplateExportNewFolder(List<Template> readerList);
        public abstract List<Template> CompareList(List<Template> exportTemplate, List<Template> readerTemplate, BioType templateType);
        public abstract void ClearCommand();
        public abstract void UpdateReaderList(List<Template> readerList, Template serverTemplate);

        //time log behavioural
        private IScannerTimeLog timeLogBehaviour = null;

        /// <summary>
        /// This field is public and null until a caller assigns it; PerformGetTimeLog,
        /// Dsserver.UpdateReaderConfig and UpdateReaderConfigs.TryUpdate all read the reader's ID
        /// and settings from here.
        /// </summary>
        public ScannerObject currentReader = null;
    }
}
