/*
 * Holds, as settable properties with no logic, template lists for an export folder, a reader and
 * the server, a flag named IsServerTemplateCBD and a PPCommands instance, so they can be passed
 * around together.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using dradavo.Desktop.FingerScanner.BLL.Common;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using System.ServiceModel;
using dradavo.Desktop.FingerScanner.PPService;



namespace dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic
{
    public class StoreTemplateLists
    {

        public List<Template> ExportFolderList { get; set; }
        public List<Template> ReaderTemplateList { get; set; }
        public List<Template> ServerTemplates { get; set; }
        public bool IsServerTemplateCBD { get; set; }
        public PPCommands PPCommand { get; set; }
    }
}
