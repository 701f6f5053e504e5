/*
 * Keeps a lazily loaded, process-wide list of template ids read from the comma-separated
 * AppConfig.PPExclusionCSVList setting, and answers whether an id is in it. IsExist triggers the
 * load through GetList on first use; the private constructor leaves only static use.
 */
using dradavo.Desktop.FingerScanner.BLL.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic
{
    public class TemplateExclusion 
    {
        public static List<uint> List { get; set; }

        private TemplateExclusion()
        {
        }

        public static void GetList()
        {
            // The list is created before loading, so a load that fails part way or fully leaves a
            // non-null, possibly partial list that is not reloaded unless List is set back to
            // null.
            if (List == null )
            {
                List = new List<uint>();
                LoadTemplateIDs();
            }
        }

        private static void LoadTemplateIDs()
        {
            try
            {
                // If the setting is null, the split throws and the outer catch logs it, leaving
                // the list empty. For example, "12, 34,,x" adds 12 and 34, skips the blank entry
                // and logs x.
                string[] templkey = AppConfig.PPExclusionCSVList.Split(',');
                foreach (string key in templkey)
                {
                    if (string.IsNullOrEmpty(key.Trim()))
                        continue;
                    // A non-numeric or negative entry is logged and skipped; the ids after it
                    // are still read.
                    try { List.Add(Convert.ToUInt32(key)); }
                    catch (Exception ex) { Writelog.Log.add_log(ex.ToString()); }
                }
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log(ex.ToString());
             }
        }

        public static bool IsExist(uint id)
        {
            GetList();
            return List.Contains(id);
        }
    }
}
