/*
 * Runs 5G and Mock scanners against terminal state text files under the workspace's TerminalDir,
 * named from address and port, whose "[log]" blocks form the transaction log. NewScanner builds a
 * reader with photo attendance turned off; Fingers builds a finger list whose indexes start at 1.
 * The tests check the outbox CSV, erasing of the log, file moves between Export, Disabled and
 * Reader folders, and saving users in batches or singly. The exclusion list cache is cleared
 * around the tests that change that setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dradavo.Desktop.FingerScanner;
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using dradavo.Desktop.FingerScanner.Configuration;
using dradavo.Desktop.FingerScanner.PPService;
using Ralsalio.ValsaRen.Maci;
using Xunit;

namespace FingerScanner.Tests
{
    /// <summary>
    /// 5G and Mock readers on the terminal stand-in: transaction log and the user round trip.
    /// </summary>
    public class Reader5GTests
    {
        public static Scanner NewScanner(string model, string id, string port = "11010", string taMode = "Off")
        {
            var photo = new PhotoAttendanceConfig();
            // Photo attendance is set off before the reader is built, so log handling runs without
            // photo settings.
            photo.SetPhotoAttendaceDefault("Off", "0", "0");
            Scanner scanner = Factory.GetScannerInstance(model);
            scanner.currentReader = new ScannerObject
            {
                ScannerIDString = id, ScannerIDInteger = int.Parse(id), ScannerModel = model, IpAddress = "127.0.0.1",
                Port = port, ConnectionMethod = "Ethernet", TaModeString = taMode, PhotoAttendance = photo
            };
            Paths.CreateDirectory(id);
            return scanner;
        }

        public static BasicFPList Fingers(UserRights role, params byte[][] templates)
        {
            var list = new BasicFPList();
            for (int i = 0; i < templates.Length; i++)
                list.FpList.Add(new BasicFP { FingerIndex = (BioDataIdentifier)(i + 1), UserRole = role, TemplateBuffer = templates[i] });
            return list;
        }

        /// <summary>
        /// Builds yyyyMMdd, "T", then the given HHmmss; e.g. Today("080300") is today at 08:03:00.
        /// </summary>
        private static string Today(string time) { return DateTime.Today.ToString("yyyyMMdd") + "T" + time; }

        [Fact]
        public void TransactionLogInTaModeWritesOutboxCsvErasesLogAndDisablesUsersModifiedByAnAdmin()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EraseLog, "true");
                Directory.CreateDirectory(ws.TerminalDir);
                string terminalFile = Path.Combine(ws.TerminalDir, "127.0.0.1_11010.txt");
                // An admin session (log in at 08:00, log out at 08:02) contains updates to 1003
                // and 1001; 1002 authenticates afterwards.
                File.WriteAllText(terminalFile,
                    "[log]\nuser_id=9\naction=AdministrationMenuLogIn\ndate=" + Today("080000") + "\n" +
                    "[log]\nuser_id=1003\naction=UpdateUsers\ndate=" + Today("080030") + "\n" +
                    "[log]\nuser_id=1001\naction=UpdateUsers\ndate=" + Today("080100") + "\n" +
                    "[log]\nuser_id=9\naction=AdministrationMenuLogOut\ndate=" + Today("080200") + "\n" +
                    "[log]\nuser_id=1002\naction=UserAuthentication\ndate=" + Today("080300") + "\nmatch_biometric_id=2\nmatching_score=87\npressed_key=1\n");
                var scanner = NewScanner("5G", "7", taMode: "On");
                // 1001 was updated during the admin session, so its Export file moves to Disabled;
                // 1002's file stays.
                File.WriteAllText(Paths.Export("7") + "1001_1.pklite", "a");
                File.WriteAllText(Paths.Export("7") + "1002_1.pklite", "b");

                scanner.OpenConnection();
                string logFile = scanner.PerformGetTimeLog();

                Assert.StartsWith(Paths.Outbox() + "7_syrovexlog_", logFile);
                Assert.Matches(@"_syrovexlog_\d{14}\.dat$", logFile);
                var lines = File.ReadAllLines(logFile);
                Assert.Equal("TimeLog,Date,Time,ID,Index,Status,Data1,Data2,Data3,Port,Code,res2,res1,TA_Msg,JobCost", lines[0]);
                // A header plus one row for each of the five blocks.
                Assert.Equal(6, lines.Length);
                // Dates here are MM/dd/yyyy with padding and times HH:mm:ss.
                Assert.Equal(DateTime.Today.ToString("MM/dd/yyyy") + ",08:03:00", lines[5].Split(',')[1] + "," + lines[5].Split(',')[2]);
                // Date and time (columns 1 and 2) are dropped because they depend on today. 1002,
                // 2 and 87 come from the block's user_id, match_biometric_id and matching_score.
                Assert.Equal("1,1002,2,1,87,0,0,0,100,250,0,F1,0", string.Join(",", lines[5].Split(',').Where((f, i) => i == 0 || i > 2)));
                Assert.DoesNotContain("[log]", File.ReadAllText(terminalFile));
                Assert.True(File.Exists(Paths.Disabled("7") + "1001_1.pklite"));
                Assert.True(File.Exists(Paths.Export("7") + "1002_1.pklite"));
            }
        }

        [Fact]
        public void TransactionLogOutsideTaModeHasNoTaColumnsAndKeepsTheLogWhenEraseIsOff()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EraseLog, "false");
                Directory.CreateDirectory(ws.TerminalDir);
                string terminalFile = Path.Combine(ws.TerminalDir, "127.0.0.1_11010.txt");
                // The second block has no user_id and an older date; only one of the two blocks
                // produces a row.
                File.WriteAllText(terminalFile, "[log]\nuser_id=1002\ndate=" + Today("080300") + "\n[log]\ndate=20150101T080000\n");
                var scanner = NewScanner("5G", "7");

                scanner.OpenConnection();
                var lines = File.ReadAllLines(scanner.PerformGetTimeLog());

                Assert.Equal("TimeLog,Date,Time,ID,Index,Status,Data1,Data2,Data3,Port,Code,res2,res1", lines[0]);
                Assert.Equal(2, lines.Length);
                // Thirteen columns, matching the header without the TA columns.
                Assert.Equal(13, lines[1].Split(',').Length);
                Assert.Contains("[log]", File.ReadAllText(terminalFile));
            }
        }

        [Fact]
        public void MockReaderInMockModeNamesAnOutboxFileWithoutWritingIt()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EnableMockServices, "true");
                var scanner = NewScanner("Mock", "9");

                // In mock mode the log is taken without OpenConnection.
                string logFile = scanner.PerformGetTimeLog();

                Assert.StartsWith(Paths.Outbox() + "9_syrovexlog_", logFile);
                Assert.Matches(@"_syrovexlog_\d{14}\.dat$", logFile);
                Assert.EndsWith(".dat", logFile);
                // Only the name is produced; no file is created.
                Assert.False(File.Exists(logFile));
            }
        }

        [Fact]
        public void ClearingAMockReaderKeepsTheFilesOfExcludedUsers()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EnableMockServices, "true");
                ws.Set(AppconfigKeys.PPExclusionList, "7");
                TemplateExclusion.List = null;
                try
                {
                    var scanner = NewScanner("Mock", "9");
                    // 71_1 starts with "7" yet is removed below, so exclusion matches the whole id
                    // before the underscore, not a prefix.
                    foreach (var name in new[] { "7_1", "7_2", "71_1", "1001_1" })
                        File.WriteAllText(Paths.Reader("9") + name + ".pklite", "x");

                    // Empty template lists with the last argument true clear every template from
                    // the reader's folder.
                    scanner.RemoveReaderTemplate(new List<Template>(), new List<Template>(), true);

                    Assert.Equal(new[] { "7_1.pklite", "7_2.pklite" }, Directory.GetFiles(Paths.Reader("9")).Select(Path.GetFileName).OrderBy(n => n));
                }
                finally
                {
                    TemplateExclusion.List = null;
                }
            }
        }

        [Fact]
        public void UsersSavedInBatchesOrAtOnceAreListedFromTheTerminalWithoutExcludedIds()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.PPExclusionList, "1003");
                TemplateExclusion.List = null;
                // Each batch setting uses its own port, and so its own terminal file, so the two
                // passes do not share users.
                foreach (var batch in new[] { "0", "2" })
                {
                    ws.Set(AppconfigKeys.AddUsersInBatchSigma5G, batch);
                    var scanner = (Scanner5G)NewScanner("5G", "7", batch == "0" ? "11010" : "11011");
                    scanner.OpenConnection();
                    var command = new MA5GCommand(scanner.currentReader);
                    var records = new RecordSet();
                    foreach (uint id in new uint[] { 1001, 1002, 1003 })
                        command.BuildUserRecordList(Fingers(UserRights.NoAdminRights, new byte[] { 1, 2 }, new byte[] { 3, 4 }),
                            new EmployeeRecord { FirstName = "Ann", LastName = "Lee" }, id.ToString(), records);

                    Assert.True(scanner.SaveUserListToReader(records));
                    ws.Set(AppconfigKeys.RemoveUsersInBatchSigma5GClock, batch);
                    // Removing an empty id list answers 1 and, per the read-back below, removes no
                    // saved user.
                    Assert.Equal(1, command.RemoveTemplateFromReader(new StringVector()));

                    // A fresh scanner instance reads the users back from the terminal; 1003 was
                    // saved but is filtered out as excluded.
                    var again = (Scanner5G)NewScanner("5G", "7", scanner.currentReader.Port);
                    Assert.Equal(new uint[] { 1001, 1002 }, again.GetTemplateIdListFromReader().Select(t => t.TemplateId).OrderBy(t => t));
                }
                TemplateExclusion.List = null;
            }
        }
    }
}
