/*
 * Contract for clearing reader and export templates and for loading server templates by id through
 * a PPCommands in range-sized batches.
 */
using dradavo.Desktop.FingerScanner.PPService;
using System.Collections.Generic;

namespace dradavo.Desktop.FingerScanner.BLL.PushPull.PushPullMain
{
    public interface ITemplateManager
    {
        void ClearReaderExportTemplates();
        List<Template> LoadFromServer(List<int> ids, 
                                        PPCommands pPCommands, int range, BioType type);
    }
}
