/*
 * Holds a serializable record of one template's data with a list wrapper, and moves template files
 * between a reader's export, disabled and failed folders. Each MoveTemplate method builds the file
 * name from TemplateId, an underscore, FingerIndex and the format string. It moves that name from
 * one folder to the same name in another and logs each name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.PPService;

namespace dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic
{  
    /// <summary>
    /// Fields are public and the class is marked Serializable; Version starts as 1.1 on each new
    /// instance and nothing here changes it.
    /// </summary>
    [Serializable]
    public class BasicFP
    {
        public Ralsalio.ValsaRen.Maci.BioDataIdentifier FingerIndex;
        public UserRights UserRole;
        public int Width;
        public int Height;
        public Byte TemplateQuality;
        public Byte[] TemplateBuffer;
        public string Version = "1.1";
        public int TemplateFormat;
    }

    public class BasicFPList
    {
        public List<BasicFP> FpList { get; set; }

        /// <summary>
        /// The constructor creates an empty list, so FpList on a new instance is not null.
        /// </summary>
        public BasicFPList()
        {
            FpList = new List<BasicFP>();                
        }
    }

    public class MoveTemplate
    {
        /// <summary>
        /// No existence check is made here; the entries are moved in list order, and what happens
        /// to a missing file is up to Extensions.MoveFile.
        /// </summary>
        public void ExportToDisabled(List<Template> list, string readerid, string temFormat)
        {
            Writelog.Log.add_log("Moving " + list.Count + " templates from export to disable folder for reader " + readerid);
            for (int i = 0; i < list.Count; i++)
            {
                // No separator is added before temFormat, so the format string must supply any dot
                // itself.
                string fileName = string.Format("{0}_{1}{2}", list[i].TemplateId, list[i].FingerIndex, temFormat);
                string sourceFile = Paths.Export(readerid) + fileName;
                string destFile = Paths.Disabled(readerid) + fileName;
                Extension.Methods.Extensions.MoveFile(sourceFile, destFile, true);
                Writelog.Log.add_log(fileName);
            }
        }        

        public void ExportToFailed(List<Template> list, string readerid, string temFormat)
        {
            Writelog.Log.add_log("Moving " + list.Count + " templates from export to failed folder for reader " + readerid);
            for (int i = 0; i < list.Count; i++)
            {
                string fileName = string.Format("{0}_{1}{2}", list[i].TemplateId, list[i].FingerIndex, temFormat);
                string sourceFile = Paths.Export(readerid) + fileName;
                string destFile = Paths.Failed(readerid) + fileName;
                Extension.Methods.Extensions.MoveFile(sourceFile, destFile, true);
                Writelog.Log.add_log(fileName);
            }
        }

        /// <summary>
        /// Unlike the two export moves, this method and FailedToDisabled log only the file names,
        /// with no header line giving the count or reader.
        /// </summary>
        public void FailedToExport(List<Template> list, string readerid, string temFormat)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string fileName = string.Format("{0}_{1}{2}", list[i].TemplateId, list[i].FingerIndex, temFormat);
                string sourceFile = Paths.Failed(readerid) + fileName;
                string destFile = Paths.Export(readerid) + fileName;
                Extension.Methods.Extensions.MoveFile(sourceFile, destFile, true);
                Writelog.Log.add_log(fileName);
            }
        }

        public void FailedToDisabled(List<Template> list, string readerid, string temFormat)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string fileName = string.Format("{0}_{1}{2}", list[i].TemplateId, list[i].FingerIndex, temFormat);
                string sourceFile = Paths.Failed(readerid) + fileName;
                string destFile = Paths.Disabled(readerid) + fileName;
                Extension.Methods.Extensions.MoveFile(sourceFile, destFile, true);
                Writelog.Log.add_log(fileName);
            }
        }

    }
}
