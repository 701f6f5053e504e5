/*
 * Contract shared by client and server modes: panel layout, where the reader list comes from, and
 * how reader settings are refreshed.
 */
namespace dradavo.Desktop.FingerScanner.Configuration.Server
{
    using System.Windows.Forms;
    using dradavo.Desktop.FingerScanner.BLL.Abstract;
    using System.Xml;

    public interface IDsmode
    {
        void SetDsmode(Panel panelTop,Panel panelLeft,Panel panelContent1,Panel panelContent2,Panel panelContent3,Label lblDsmode);
        XmlNodeList GetAllReaders(bool sortByConfig);
        void UpdateReaderConfig(Scanner scanner);
    }
}
