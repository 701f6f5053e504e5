using System.Windows.Forms;
using System.Xml;
using dradavo.Desktop.FingerScanner.BLL.Abstract;

namespace dradavo.Desktop.FingerScanner.Configuration.Server
{
    public interface IDsmode
    {
        /// <summary>
        /// Adjusts the given panels and label for the current mode.
        /// </summary>
        void SetDsmode(Panel panelTop, Panel panelLeft,
                                                Panel panelContent1, Panel panelContent2, Panel panelContent3, Label lblDsmode);
        /// <summary>
        /// When sortbyConfig is true, the readers are sorted by configuration.
        /// </summary>
        XmlNodeList GetAllReaders(bool sortbyConfig);
        void UpdateReaderConfig(Scanner scanner);
    }
}
