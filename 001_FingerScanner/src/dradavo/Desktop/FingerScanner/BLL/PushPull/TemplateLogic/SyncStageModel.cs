/*
 * Keeps one static sync-stage record, stored as JSON in status.txt inside the reader's disabled
 * folder, so a sync run can see where the previous run stopped. Read must be called first, because
 * it sets the file path and loads or creates the record. Update and UpdateDirList each change one
 * field and rewrite the file, and do nothing while the record is null. Because the state is
 * static, one reader's record is held at a time.
 */
using dradavo.Desktop.FingerScanner.BLL.General;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic
{
    public class SyncStageModel
    {
        public string CurrentStage { get; set; }
        public string ReaderID { get; set; }
        public List<int> DirIds { get; set; }
    }

    public class SyncStatus
    {

        static string StatusFilePath = null;
        public static SyncStageModel Stage { get; set; } = null;

        public static void Update(string currentStatus)
        {
            if (Stage != null)
            {
                Writelog.Log.add_log(string.Format("sync stage {0} {1}", Stage.ReaderID, currentStatus));
                Stage.CurrentStage = currentStatus;
                Write();
            }
        }

        public static void UpdateDirList(List<int> list)
        {
            if (Stage != null)
            {
                StringBuilder dirs = new StringBuilder();
                foreach (var item in list)
                {
                    dirs.Append(item.ToString() + ",");
                }

                Writelog.Log.add_log(string.Format("dirs for reader id {0} [{1}]", Stage.ReaderID, dirs.ToString()));

                Stage.DirIds = list;
                Write();
            }
        }

        public static void Write()
        {
            File.WriteAllText(StatusFilePath, JsonConvert.SerializeObject(Stage));
        }

        public static void Read(string readerID)
        {
            // Reset first so a previous reader's record is not kept. A missing file, or one that
            // deserializes to null, gets a fresh empty record that is written at once.
            Stage = null;
            StatusFilePath = (Paths.Disabled(readerID) + "status.txt");

            if (File.Exists(StatusFilePath))
            {
                Stage = JsonConvert.DeserializeObject<SyncStageModel>(File.ReadAllText(StatusFilePath));
            }

            if (Stage == null)
            {
                Stage = new SyncStageModel
                {
                    ReaderID = readerID,
                    CurrentStage = string.Empty,
                    DirIds = new List<int>()
                };
                Write();
            }
        }
    }
}
