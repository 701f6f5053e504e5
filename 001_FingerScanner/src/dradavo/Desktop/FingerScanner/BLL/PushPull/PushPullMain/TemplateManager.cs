/*
 * Loads template records from the server in fixed-size batches, and runs a PerformPushPull clear
 * on the Scanner passed to the constructor. LoadFromServer walks the id list and hands each full
 * batch to GetRangeBatch, which calls the service, appends the results to the shared output list
 * and empties the batch list; any leftover ids go out as a last batch. ClearReaderExportTemplates
 * closes the scanner's connection when it finishes, whether or not the clear threw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.PPService;

namespace dradavo.Desktop.FingerScanner.BLL.PushPull.PushPullMain
{
    public class TemplateManager : ITemplateManager
    {
        
        private Abstract.Scanner ScannerActions { get; set; }

        public TemplateManager( Abstract.Scanner scanner)
        {
            ScannerActions = scanner;
        }

        public void ClearReaderExportTemplates()
        {
            if (ScannerActions == null)
                MessageBox.Show("Reader is not selected");
            else
            {
                try
                {
                    PerformPushPull pushpull = new PerformPushPull(ScannerActions);
                    pushpull.GetReaderTemplates();
                    pushpull.ClearAllExistingTemplates(true);
                    MessageBox.Show("Clear from reader and export folder is complete");
                }
                catch (Exception ex)
                {
                    // Failures are only logged; the user sees no message box in that case.
                    Writelog.Log.add_log(ex.ToString());
                }
                finally{
                    // Runs whether the clear succeeded or threw; the null branch above makes no
                    // call on the scanner.
                    ScannerActions.CloseConnection();
                }
            }
        }

        /// <summary>
        ///  get server records based on ids
        /// </summary>
        public List<Template> LoadFromServer(List<int> ids, PPCommands pPCommands, int range, BioType type)
        {
            List<Template> contactBioDatas = new List<Template>();
            /// initialize local variables
            List<int> shortListIds = new List<int>();
            int count = 1;
          
            // With range 3 and 7 ids, the loop sends batches of 3 and 3 and the remainder check
            // sends the last 1, so there are three service calls. When range is at least
            // ids.Count, every id goes in one call, so with range 0 or more an empty list still
            // reaches the service.
            if (range < ids.Count)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    shortListIds.Add(ids[i]);
                    // count is 1-based: GetRangeBatch returns 0, and the count++ below brings it
                    // back to 1, so each batch holds exactly range ids.
                    if (count == range)
                    {
                        count = GetRangeBatch(pPCommands, contactBioDatas, shortListIds, count, type);
                    }
                    count++;
                }
                //for all remaining ids which is less than range
                if (shortListIds.Count > 0 )
                {
                    // Sends the final partial batch; with range 0 or less, count never equals
                    // range, so every id ends up here in one call.
                    count = GetRangeBatch(pPCommands, contactBioDatas, shortListIds, count, type);
                }
            }
            else
            {
                List<Template> templates = pPCommands.GetTemplateBioDatas(ids, type);
                contactBioDatas.AddRange(templates);
            }
            return contactBioDatas;
        }

        /// <summary>
        /// get range template from resouce web service
        /// </summary>
        private static int GetRangeBatch(PPCommands pPCommands, List<Template> contactBioDatas, 
                                            List<int> shortListIds, int count, BioType bioType)
        {
            List<Template> templates = pPCommands.GetTemplateBioDatas(shortListIds, bioType);
            contactBioDatas.AddRange(templates);
            // Logs the running total across all batches, not the size of this batch.
            Writelog.Log.add_log("add to server template queue count=" + contactBioDatas.Count.ToString());
            //reset list
            shortListIds.Clear();
            // The caller's count++ turns this 0 into 1, restarting the batch count.
            return 0;
        }
    }
}
