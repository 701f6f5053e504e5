/*
 * Client-mode IDsmode: it labels the form as client mode and shows the left panel and the first
 * two content panels. The reader list comes from a local Scanners.config file, and reader
 * configuration is left untouched.
 */
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using System.Windows.Forms;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.Configuration.Server;
using System.Xml;

namespace dradavo.Desktop.FingerScanner.Configuration.Client
{
    public class Dsclient : IDsmode
    {
        public void SetDsmode(Panel panelTop, Panel panelLeft, Panel panelContent1, Panel panelContent2, Panel panelContent3, Label lblDsmode)
        {
            lblDsmode.Text = "Client Mode";
            panelLeft.Show();
            panelContent1.Show();                        
            panelContent2.Show();
        }
        public XmlNodeList GetAllReaders(bool sortByConfig)
        {          
            XmlDocument xml = new XmlDocument();
            // The path is relative, so the file resolves against the process's current directory;
            // sortByConfig has no effect here.
            xml.Load("Scanners.config");
            return xml.SelectNodes("/ScannerList/Scanner");
        }

        public void UpdateReaderConfig(Scanner scanner)
        {
            //do nothing ....
        }
    }
}
