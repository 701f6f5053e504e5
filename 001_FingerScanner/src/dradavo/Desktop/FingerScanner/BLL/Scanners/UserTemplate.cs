/*
 * Extends Template with a numeric access level and its display name, which are filled as a pair
 * for each finger file read from the reader folder.
 */
namespace dradavo.Desktop.FingerScanner.BLL.Scanners
{ 
    using dradavo.Desktop.FingerScanner.BLL.Abstract;
    using dradavo.Desktop.FingerScanner.BLL.General;
    using dradavo.Desktop.FingerScanner.PPService;
    using dradavo.Desktop.FingerScanner.BLL.PushPull;
    using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
    using Ralsalio.ValsaRen.Maci;

    public class UserTemplate : Template
    {
        public int UserAccessLevel { get; set; }
        public string UserAccessString { get; set; }
    }
}
