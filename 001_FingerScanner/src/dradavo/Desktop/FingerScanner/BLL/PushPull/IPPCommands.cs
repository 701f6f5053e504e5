/*
 * Push-pull service contract for reading the reader list, sending a template difference list for
 * one reader and bio type, and fetching disabled contacts.
 */
using System.Collections.Generic;
using dradavo.Desktop.FingerScanner.PPService;
namespace dradavo.Desktop.FingerScanner.BLL.PushPull
{
    public interface IPPCommands
    {
        List<string> GetReaderList(int order);
        int SetReaderTemplatesArchiveUpdate(List<Template> listDiff, int readerId, BioType bioType);
        List<Template> GetDisableContactListFromServer(int readerId, BioType bioType);
    }
}
