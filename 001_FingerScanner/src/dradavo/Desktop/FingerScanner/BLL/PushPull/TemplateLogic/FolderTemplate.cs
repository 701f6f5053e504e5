/*
 * Builds Template entries from the names of files in one folder. Each name has the form id_finger
 * plus the extension; it is parsed into TemplateId and FingerIndex, and every entry is stamped
 * with the given BioType. The second overload parses the same way but keeps only entries whose id
 * equals the given template's TemplateId. Nothing is read from the files themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using dradavo.Desktop.FingerScanner.PPService;

namespace dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic
{
    public static class FolderTemplate
    {
        /// <summary>
        /// initialize template ids
        /// </summary>
        public static List<Template> GetFolderTemplateList(string folder, string templateformat,  BioType biodatatype)
        {
            List<Template> templates = new List<Template>();
            //get multi format based on files in folder
            String[] files = Directory.GetFiles( folder, string.Format("*{0}", templateformat));
            
            foreach (string strfile in files)
            {
                // The search pattern alone can also match longer extensions, so this exact,
                // case-sensitive comparison keeps only files whose extension is templateformat;
                // templateformat must therefore include the leading dot.
                if (Path.GetExtension(strfile).Equals(templateformat))
                {
                    string str = Path.GetFileName(strfile);
                    // Replace removes every occurrence, not just the trailing one. For example,
                    // 1234_2 plus the extension becomes 1234_2, which splits into 1234 and 2,
                    // giving TemplateId 1234 and FingerIndex 2; any parts after a second
                    // underscore are ignored.
                    str = str.Replace(templateformat, "");
                    string[] strarray = str.Split('_');
                    // A name without an underscore, or with non-numeric parts, throws here, and
                    // the exception leaves the method with no list returned.
                    uint templateID = uint.Parse(strarray[0]);
                    int fingerindex = int.Parse(strarray[1]);
                    templates.Add(new Template()
                    {
                        TemplateId = templateID,
                        FingerIndex = fingerindex,
                        BioDataType = biodatatype
                    });
                }
            }
            return templates;
        }

        public static List<Template> GetFolderTemplateList(string folder, string templateformat, BioType biodatatype, Template template)
        {
            List<Template> templates = new List<Template>();
            //get multi format based on files in folder
            String[] files = Directory.GetFiles(folder, string.Format("*{0}", templateformat));

            foreach (string strfile in files)
            {
                if (Path.GetExtension(strfile).Equals(templateformat))
                {
                    string str = Path.GetFileName(strfile);
                    str = str.Replace(templateformat, "");
                    string[] strarray = str.Split('_');
                    uint templateID = uint.Parse(strarray[0]);
                    int fingerindex = int.Parse(strarray[1]);
                    // Parsing runs before this filter, so a malformed name for another id still
                    // throws.
                    if (template.TemplateId != templateID)
                        continue;
                    templates.Add(new Template()
                    {
                        TemplateId = templateID,
                        FingerIndex = fingerindex,
                        BioDataType = biodatatype
                    });
                }
            }
            return templates;
        }


    }
}
