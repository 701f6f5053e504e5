/*
 * Application log. add_log appends a timestamped line to a per-day .dat file under Paths.Daily()
 * and raises UpdateTextbox so a screen can show the line. Save sends text to log4net instead. The
 * static Log instance is shared by all callers and can be replaced through its setter.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;

namespace dradavo.Desktop.FingerScanner.BLL.General
{
    public class Writelog
    {
        // Create a logger for use in this class
        private static readonly log4net.ILog log4 = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static Writelog _log = new Writelog();
        public static Writelog Log
        {
            get { return _log; }
            set { _log = value;}
        }

        public Color textcolor = Color.Black;

        public static void Save(string text)
        {
            log4.Info(text);
        }

        private bool isDisplay = true;
        public delegate void dlgText(string progressText);
        public event dlgText UpdateTextbox;

        public void add_log(string message)
        {
            // Month and day are not zero-padded, so a single-digit month gives a name like
            // year-3-7.dat.
            string path = Paths.Daily() + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + ".dat";
            string line = DateTime.Now.ToLongTimeString() + " - " + message;
            // The file is opened in append mode and closed for every line, so each entry is on
            // disk before the event fires.
            using (StreamWriter writer = new StreamWriter(path, true))
            {
                writer.WriteLine(line);
            }
            // isDisplay is false only during the two-argument overload, which hides that one line
            // from the screen.
            if (isDisplay)
            {
                if (Log.UpdateTextbox != null)
                    UpdateTextbox(line);
            }
        }

        public void add_log(string message, bool isShow)
        {
            // The flag is instance state. It is set back to true after the call, so the
            // suppression covers only this message.
            isDisplay = isShow;
            add_log(message);
            isDisplay = true;
        }

        public void add_log_basic(string message, Exception ex)
        {
            Type exType = ex.GetType();
            Type exBaseType = exType.BaseType;
            // Puts the caller's label, the exception's base type and full type names, and the full
            // exception text into one multi-line entry.
            string errorMsg = string.Format("Error: {0} - \r\nBasetype: {1}, \r\nFullName: {2}, \r\nMessage: {3}",
                message, exBaseType.FullName, exType.FullName, ex.ToString());
            add_log(errorMsg);
        }
    }
}
