/*
 * Helpers for template handling: JSON round-tripping of objects to files, reading and writing raw
 * template bytes, trimming trailing zero padding, marshalling a BII_Template struct to bytes, and
 * small string and number lookups. Most are extension methods on string paths, byte arrays, uint
 * IDs or ScannerObject, so callers chain them on the value they already hold. ConvertFromTem and
 * MoveFile skip their work when the source file is missing, and WriteFile logs failures and
 * returns 0 instead of throwing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using System.Security.Cryptography;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dradavo.Desktop.FingerScanner.BLL.Extension.Methods
{
    public static partial class Extensions
    {
        /// <summary>
        /// GetFileName splits paths on this; since it is a mutable static, changing it changes how
        /// every later call splits.
        /// </summary>
        public static char PathDelimiter = '\\';   
    }

    public static class JsonSerialization
    {
        /// <summary>
        /// The whole object is serialized before the file is opened, so a serialization error
        /// leaves the file untouched; with append set, the new JSON follows any existing text with
        /// no separator.
        /// </summary>
        public static void WriteToJsonFile<T>(string filePath, T objectToWrite, bool append = false) where T : new()
        {
            TextWriter writer = null;
            try
            {
                var contentsToWriteToFile = Newtonsoft.Json.JsonConvert.SerializeObject(objectToWrite);
                writer = new StreamWriter(filePath, append);
                writer.Write(contentsToWriteToFile);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Reads the entire file as text and deserializes it as T; the finally block closes the
        /// reader even when deserialization throws.
        /// </summary>
        public static T ReadFromJsonFile<T>(string filePath) where T : new()
        {
            TextReader reader = null;
            try
            {
                reader = new StreamReader(filePath);
                var fileContents = reader.ReadToEnd();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(fileContents);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
    }

    public static partial class Extensions
    {
        /// <summary>
        /// Returns null when the path does not exist; otherwise sizes the buffer to the file length
        /// and fills it with one Read call.
        /// </summary>
        public static byte[] ConvertFromTem(this string path)
        {
            if (!File.Exists(path))
                return null;

            byte[] fpArray = null;
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                int intLen = Convert.ToInt32(fs.Length);
                fpArray = new byte[intLen]; //intLen = Length of template
                fs.Read(fpArray, 0, intLen);
                fs.Close();
            }
            return fpArray;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so afterwards the file holds exactly these
        /// bytes.
        /// </summary>
        public static void SaveTemplateToDisk(this byte[] templateArray, uint templateId, int templateIndex, string filePath)
        {            
            using (FileStream oStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                oStream.Write(templateArray, 0, templateArray.Length);
                oStream.Close();
            }
        }
        public static void SaveTemplateToDisk(this byte[] templateArray, string filePath)
        {
            using (FileStream oStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                oStream.Write(templateArray, 0, templateArray.Length);
                oStream.Close();
            }
        }

        /// <summary>
        /// Walks back from the end to the last non-zero byte and copies up to it; for {5, 7, 0, 0}
        /// the walk stops at index 1 and returns {5, 7}.
        /// </summary>
        public static byte[] TrimTemplateSize(this byte[] templateConverted)
        {
            int length = templateConverted.Length - 1;
            while (templateConverted[length] == 0)
                length--;

            byte[] trimmed = new byte[length + 1];
            Array.Copy(templateConverted, trimmed, length + 1);
            return trimmed;
        }
       
        /// <summary>
        /// Allocates Marshal.SizeOf bytes of native memory and zeroes them by copying the fresh
        /// array in. It then writes the struct there, copies the result back and frees the memory.
        /// </summary>
        public static byte[] GetBytes(this BII_Template template)
        {
            int size = Marshal.SizeOf(template);            
            byte[] arrTemplate = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arrTemplate, 0, ptr, size);
            Marshal.StructureToPtr(template, ptr, true);
            Marshal.Copy(ptr, arrTemplate, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arrTemplate;
        }

        /// <summary>
        /// Prefers ReaderData.Unit.UnitID; when Unit is null or its UnitID is null or empty, falls
        /// back to the scanner's own ID string.
        /// </summary>
        public static string GetUnitId(this ScannerObject scanner)
        {            
            if (string.IsNullOrEmpty(ReaderData.Unit?.UnitID))                                
                return scanner.ScannerIDString;
            else                            
                return ReaderData.Unit.UnitID;
        }

        //Move file and overwrite
        public static void MoveFile(this string sourcePath, string destPath, bool replaceExistingFile)
        {
            // A missing source does nothing. When replacing, an existing destination is deleted
            // first because File.Move does not overwrite. Without replacing, an existing
            // destination leaves both files as they are.
            if (!File.Exists(sourcePath))
                return;

            if(replaceExistingFile)
            {
                if(File.Exists(destPath))
                {
                    File.Delete(destPath);
                    File.Move(sourcePath, destPath);
                }
                else
                {
                    File.Move(sourcePath, destPath);
                }
            }
            else
            {
                if (File.Exists(destPath))
                    return;

                File.Move(sourcePath, destPath);
                
            }

        }
        
        /// <summary>
        /// Returns 1 after writing, overwriting any existing file, or 0 when an exception occurs;
        /// the exception is logged rather than rethrown.
        /// </summary>
        public static int WriteFile(this string path, string data)
        {
            int return_ = 0;
            try
            {
                
                    File.WriteAllText(path, data.ToString());
                
                return_ = 1;
            }
            catch(Exception ex)
            {
                Writelog.Log.add_log(ex.ToString());
            }
            return return_;
        }

        public static bool IsExclude(this uint templateid)
        {
            return dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic.TemplateExclusion.IsExist(templateid);
        }

        /// <summary>
        /// Tracing the cases: 1 and 3 give F1, 2 and 4 give F2, 0 gives 250, and anything else
        /// gives Unknown.
        /// </summary>
        public static string GetString(this uint tamsg)
        {
            string returnVal = string.Empty;
            switch (tamsg)
            {
                case 1:
                    returnVal = "F1";
                    break;
                case 2:
                    returnVal = "F2";
                    break;
                case 3:
                    returnVal = "F1";
                    break;
                case 4:
                    returnVal = "F2";
                    break;
                case 0:
                    returnVal = "250";
                    break;
                default:
                    returnVal = "Unknown";
                    break;
            }
            return returnVal;
        }

        /// <summary>
        /// Non-numeric text gives UserRights.Error. Any parsed integer is cast directly, so a
        /// number with no named member still comes back as that numeric enum value.
        /// </summary>
        public static Desktop.FingerScanner.BLL.PushPull.TemplateLogic.UserRights GetUserRights (this string userrights)
        {
            dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic.UserRights returnVal = dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic.UserRights.Error;
            bool check = false;
            int result = -1;
            check = int.TryParse(userrights, out result);
            if (check)
                returnVal = (dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic.UserRights)result;

            return returnVal;
        }
        
        /// <summary>
        /// Turns slashes into backslashes, drops a query part after a question mark that is not at
        /// position 0, and returns the last segment; for a/b/c.tem?x=1 the result is c.tem.
        /// </summary>
        public static string GetFileName(String filePath)
        {
            filePath = filePath.Replace("/","\\");

            if (filePath.IndexOf("?") > 0)
                filePath = filePath.Substring(0, filePath.IndexOf("?"));

            string[] splitPath = filePath.Split( PathDelimiter );
            return splitPath[ splitPath.Length - 1 ];
        }

        public static void UpdateUI(this int count, bool outsideLoopUpdate )
        {
            // Logs every 100th count, or whenever outsideLoopUpdate is set.
            if (count % 100 == 0 || outsideLoopUpdate )
                Writelog.Log.add_log(string.Format("{0} templates processed", count));
        }
    }

    
}
