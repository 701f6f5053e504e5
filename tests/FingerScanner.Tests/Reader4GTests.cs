/*
 * Drives 4G reader operations through the program's own Scanner, ReaderData, PerformPushPull and
 * TemplateManager classes, against a reader whose state is a text file under the workspace's
 * VSeriesDir. Tests seed "template", "log" and "ta_mode" lines into that file, run the operation,
 * then parse the file back. RawTemplate builds template bytes at fixed field offsets, TemplateLine
 * serializes them as a hex "template" line, and ReaderTemplates reverses that, keyed by id and
 * finger index. Session reproduces the main window's order: open, job, close, clear command. The
 * tests also check the files the program moves between the reader's Export, New, Disabled and
 * Outbox folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using dradavo.Desktop.FingerScanner;
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using dradavo.Desktop.FingerScanner.BLL.PushPull.PushPullMain;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using dradavo.Desktop.FingerScanner.Configuration;
using dradavo.Desktop.FingerScanner.PPService;
using WorkforceServer;
using Xunit;

namespace FingerScanner.Tests
{
    /// <summary>
    /// 4G readers on the VSeries stand-in (libVSeries.so): push/pull sync (with the workforce server
    /// stand-in), transaction log, clear reader and access level, each through the program's own
    /// calls; the reader is seeded and read back through its state file only.
    /// </summary>
    public class Reader4GTests
    {
        private const string Id = "5";
        /// <summary>
        /// The full buffer size; RawTemplate keeps only the first 466 bytes, the rest being zeros.
        /// </summary>
        private const int TemplateSize = 5568; // the marshalled BII_Template

        /// <summary>
        /// The file name comes from the reader's connection and matches NewScanner's IpAddress and
        /// Port, so seeding and reading back hit the file the scanner opens.
        /// </summary>
        private static string StateFile(Workspace ws) { return Path.Combine(ws.VSeriesDir, "tcp_127.0.0.1_10001.txt"); }

        private static Scanner NewScanner(string taMode = "Off")
        {
            // The factory chooses the scanner class from the model string.
            Scanner scanner = Factory.GetScannerInstance("4G");
            scanner.currentReader = new ScannerObject
            {
                ScannerIDString = Id, ScannerIDInteger = int.Parse(Id), ScannerModel = "4G", IpAddress = "127.0.0.1",
                Port = "10001", ConnectionMethod = "Ethernet", TaModeString = taMode, AdminPin = "None"
            };
            // Creates the per-reader folders that Paths.Export, New and Disabled point into; tests
            // write Export files only after this call.
            Paths.CreateDirectory(Id);
            return scanner;
        }

        /// <summary>Like the main window: open, do the job, close, drop the command.</summary>
        private static T Session<T>(Scanner scanner, Func<T> job)
        {
            // The finally block closes and clears the command even when the job throws, so a
            // failed step never leaves a connection open for the next Session.
            try
            {
                scanner.OpenConnection();
                return job();
            }
            finally
            {
                scanner.CloseConnection();
                scanner.ClearCommand();
            }
        }

        private static void Seed(Workspace ws, params string[] lines)
        {
            Directory.CreateDirectory(ws.VSeriesDir);
            File.WriteAllLines(StateFile(ws), lines);
        }

        /// <summary>A raw BII_Template as the reader stores it, trailing zeros trimmed.</summary>
        private static byte[] RawTemplate(uint id, int index, byte adminLevel)
        {
            var raw = new byte[TemplateSize];
            // id and employee_id get the same value, so one number identifies the user in both
            // fields.
            BitConverter.GetBytes(id).CopyTo(raw, 0);          // id
            BitConverter.GetBytes(id).CopyTo(raw, 4);          // employee_id
            raw[12] = 3; raw[13] = 2;                          // sensor and template version
            Encoding.ASCII.GetBytes("USER" + id).CopyTo(raw, 14); // name
            // The finger field holds index + 1, while byte 65 holds the index itself;
            // ReaderTemplates keys on byte 65.
            raw[30] = (byte)(index + 1);                       // finger
            raw[31] = adminLevel;
            raw[34] = 40;                                      // security_thresh
            raw[65] = (byte)index;
            // Each value is in 1..251, never zero, so the last kept byte is nonzero. Example for
            // id 1001, index 0, i 0: 7007 % 251 = 230, plus 1 gives 231.
            for (int i = 0; i < 400; i++)                      // inphase: the minutiae
                raw[66 + i] = (byte)((id * 7 + index * 13 + i * 31) % 251 + 1);
            // Bytes 0 to 465 are kept, so byte-for-byte comparisons with state-file data use the
            // same trimmed length.
            return raw.Take(66 + 400).ToArray();
        }

        private static string TemplateLine(byte[] raw)
        {
            // The id field comes from the first four bytes, index from byte 65 and admin_level
            // from byte 31; data is the whole array as lowercase hex without separators.
            return string.Format("template id={0} index={1} admin_level={2} data={3}",
                BitConverter.ToUInt32(raw, 0), raw[65], raw[31], BitConverter.ToString(raw).Replace("-", "").ToLowerInvariant());
        }

        /// <summary>The templates in the reader's state file: (id, index) to the raw bytes.</summary>
        private static Dictionary<Tuple<uint, int>, byte[]> ReaderTemplates(Workspace ws)
        {
            var templates = new Dictionary<Tuple<uint, int>, byte[]>();
            foreach (var line in File.ReadAllLines(StateFile(ws)).Where(l => l.StartsWith("template ")))
            {
                string hex = line.Split(' ').Single(f => f.StartsWith("data=")).Substring(5);
                // Two hex digits per byte, so the result has hex.Length / 2 bytes.
                byte[] raw = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
                // Add throws on a repeated (id, index), so a reader holding the same finger twice
                // fails the test.
                templates.Add(Tuple.Create(BitConverter.ToUInt32(raw, 0), (int)raw[65]), raw);
            }
            return templates;
        }

        [Fact]
        public void SyncPushesReaderOnlyTemplatesStoresServerTemplatesAndReplacesTheFingersOfAMismatchedAdminLevel()
        {
            using (var ws = new Workspace())
            using (var server = new WorkforceServerHost())
            {
                // 3003 has a user-level finger 0 and an admin-level (1) finger 1, so its two
                // fingers disagree on admin level.
                byte[] readerOnly = RawTemplate(1001, 0, 0), fromServer = RawTemplate(2002, 0, 0),
                    userFinger = RawTemplate(3003, 0, 0), adminFinger = RawTemplate(3003, 1, 1);
                var data = new WorkforceData();
                // Reader 5 matches Id and is linked to directory 10, which the three employees
                // below belong to.
                data.Readers.Add(new ReaderEntry { Id = 5, ScannerXml = "<Scanner><ScannerID>5</ScannerID></Scanner>", UnitId = "Gate 5", DirIds = { 10 } });
                foreach (uint employee in new uint[] { 1001, 2002, 3003 })
                    data.Employees.Add(new EmployeeEntry { Id = employee, FirstName = "First", LastName = "Last" + employee, DirId = 10 });
                data.Templates.Add(new TemplateEntry { RecordId = 1, EmployeeId = 2002, FingerIndex = 0, BioType = BioType.FingerPrintTemplate, Data = fromServer, Updated = new DateTime(2024, 1, 1) });
                data.Templates.Add(new TemplateEntry { RecordId = 2, EmployeeId = 3003, FingerIndex = 1, BioType = BioType.FingerPrintTemplate, Data = adminFinger, Updated = new DateTime(2024, 1, 2) });
                server.Start(WorkforceServerHost.DefaultBaseAddress, data);
                // 1001 was enrolled on the reader only; 3003's user-level finger 0 came with an
                // earlier sync (its file is in Export), the server now has an admin-level finger 1.
                Seed(ws, TemplateLine(readerOnly), TemplateLine(userFinger));
                var scanner = NewScanner();
                // An Export file marks 3003_0 as already synced.
                File.WriteAllBytes(Paths.Export(Id) + "3003_0.tem", userFinger);

                // Runs before the Session, outside the open connection.
                new ReaderData(scanner).GetReaderData();
                Session(scanner, () => { new PerformPushPull(scanner).ReaderPushPullRoutine(); return 0; });

                // extracted to New, pushed, then moved to Export
                TemplateEntry pushed = server.Data.Templates.Single(t => t.EmployeeId == 1001);
                Assert.Equal(Tuple.Create(0, BioType.FingerPrintTemplate), Tuple.Create(pushed.FingerIndex, pushed.BioType));
                Assert.Equal(readerOnly, pushed.Data);
                Assert.Empty(Directory.GetFiles(Paths.New(Id)));
                // Export now holds the pushed 1001, the pulled 2002 and 3003_1; 3003_0 has moved
                // to Disabled.
                Assert.Equal(new[] { "1001_0.tem", "2002_0.tem", "3003_1.tem" }, Directory.GetFiles(Paths.Export(Id)).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal(readerOnly, File.ReadAllBytes(Paths.Export(Id) + "1001_0.tem"));
                // 3003_1 answered -28 (3003 held at admin level 0): StoreMismatchTemplateToReader
                // removed 3003's other finger from the reader, disabled its file and stored 3003_1 again.
                var reader = ReaderTemplates(ws);
                // Exactly three templates remain; 3003's finger 0 is gone.
                Assert.Equal(new[] { Tuple.Create(1001u, 0), Tuple.Create(2002u, 0), Tuple.Create(3003u, 1) }, reader.Keys.OrderBy(k => k.Item1));
                Assert.Equal(readerOnly, reader[Tuple.Create(1001u, 0)]);
                Assert.Equal(fromServer, reader[Tuple.Create(2002u, 0)]);
                Assert.Equal(adminFinger, reader[Tuple.Create(3003u, 1)]);
                Assert.Equal(userFinger, File.ReadAllBytes(Paths.Disabled(Id) + "3003_0.tem"));
            }
        }

        private static string[] LogFileLines(string answer)
        {
            const string success = "SUCCESS: ";
            Assert.Contains(success, answer);
            // The answer ends with the full path of the written file after "SUCCESS: ".
            string file = answer.Substring(answer.IndexOf(success) + success.Length);
            Assert.StartsWith(Paths.Outbox() + Id + "_syrovexlog_", file);
            Assert.Matches(@"_syrovexlog_\d{14}\.dat$", file); // yyyyMMddHHmmss: unpadded parts could repeat a name
            return File.ReadAllLines(file);
        }

        /// <summary>
        /// Covers statuses 0, 1 and 2, an id of 0, the optional data, port and message fields, and
        /// three transaction codes.
        /// </summary>
        private static readonly string[] Entries =
        {
            "log id=1001 index=0 date=2024-01-05 time=08:30:00 trans_code=0x30 status=1 trans_log_data_1=11 trans_log_data_2=22 trans_log_data_3=33 reserved_1=7 reserved_2=9",
            "log id=1002 index=1 date=2024-01-05 time=12:04:09 trans_code=0x38 status=0 flag_port=137",
            "log id=1003 index=0 date=2024-01-05 time=17:02:03 trans_code=0x52 status=1 ta_msg=JOB42X",
            "log id=1004 index=0 date=2024-01-06 time=08:00:00 trans_code=0x30 status=2",
            "log id=0 index=0 date=2024-01-06 time=08:01:00 trans_code=0x30 status=1",
            "log id=1005 index=2 date=2024-12-31 time=23:59:59 trans_code=0x38 status=1 flag_port=5 ta_msg=F1",
        };

        [Fact]
        public void TransactionLogInTaModeWritesTheCsvWithTaColumnsAndErasesTheDeviceLog()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EraseLog, "true");
                Seed(ws, Entries);
                var scanner = NewScanner(taMode: "On");

                string answer = Session(scanner, () => scanner.PerformGetTimeLog());

                Assert.StartsWith("Read Log, Number of log entries 6, Log Result: 1 -> SUCCESS: ", answer);
                // Date and time are unpadded (8:30:0) and Code is the hex code in decimal (0x30 is
                // 48). res2 comes before res1, and fields missing from an entry are 0 or empty.
                // The 1004 entry with status 2 is written with status 0. JobCost is filled only
                // for the 0x52 entry, as its TA_Msg without the last character.
                Assert.Equal(new[]
                {
                    "TimeLog,Date,Time,ID,Index,Status,Data1,Data2,Data3,Port,Code,res2,res1,TA_Msg,JobCost",
                    "1,1/5/2024,8:30:0,1001,0,1,11,22,33,0,48,9,7,,",
                    "1,1/5/2024,12:4:9,1002,1,0,0,0,0,137,56,0,0,,",
                    "1,1/5/2024,17:2:3,1003,0,1,0,0,0,0,82,0,0,JOB42X,JOB42",
                    "0,1/6/2024,8:0:0,1004,0,0,0,0,0,0,48,0,0,,",
                    "0,1/6/2024,8:1:0,0,0,1,0,0,0,0,48,0,0,,",
                    "0,12/31/2024,23:59:59,1005,2,1,0,0,0,5,56,0,0,F1,",
                }, LogFileLines(answer));
                // With EraseLog on, no log line is left in the reader.
                Assert.DoesNotContain(File.ReadAllLines(StateFile(ws)), l => l.StartsWith("log "));
            }
        }

        [Fact]
        public void TransactionLogOutsideTaModeHasNoTaColumnsDoesNotVerifyTaCodesAndKeepsTheLogWhenEraseIsOff()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EraseLog, "false");
                Seed(ws, Entries[0], Entries[2]);
                var scanner = NewScanner(taMode: "Off");

                string answer = Session(scanner, () => scanner.PerformGetTimeLog());

                // Without TA mode the last two columns are absent, and the 0x52 entry's first
                // column is 0 where TA mode gives 1.
                Assert.Equal(new[]
                {
                    "TimeLog,Date,Time,ID,Index,Status,Data1,Data2,Data3,Port,Code,res2,res1",
                    "1,1/5/2024,8:30:0,1001,0,1,11,22,33,0,48,9,7",
                    "0,1/5/2024,17:2:3,1003,0,1,0,0,0,0,82,0,0",
                }, LogFileLines(answer));
                // With EraseLog off, both entries stay on the reader.
                Assert.Equal(2, File.ReadAllLines(StateFile(ws)).Count(l => l.StartsWith("log ")));
            }
        }

        [Fact]
        public void EmptyTransactionLogAnswersSuccessEmptyAndWritesNoFile()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EraseLog, "true");
                // The reader has no log entries at all, only a TA mode line.
                Seed(ws, "ta_mode 2");
                var scanner = NewScanner(taMode: "On");

                string answer = Session(scanner, () => scanner.PerformGetTimeLog());

                Assert.Equal("SUCCESS: empty", answer);
                // No log file is written anywhere in the workspace.
                Assert.Empty(Directory.GetFiles(ws.Root, "*syrovexlog*", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void ClearingTheReaderRemovesEveryTemplateButTheExcludedOnesAndDisablesTheExportFiles()
        {
            using (var ws = new Workspace())
            {
                // 9 is listed but has no template on the reader.
                ws.Set(AppconfigKeys.PPExclusionList, "7,5,9");
                // The exclusion list is cached; clearing it makes the next use reread the
                // configuration, and the finally clears it again so later tests do not see this
                // list.
                TemplateExclusion.List = null;
                try
                {
                    byte[] admin = RawTemplate(5, 0, 1), installer = RawTemplate(7, 0, 0);
                    Seed(ws, TemplateLine(RawTemplate(1001, 0, 0)), TemplateLine(RawTemplate(1002, 0, 1)), TemplateLine(RawTemplate(1002, 1, 1)),
                        TemplateLine(admin), TemplateLine(installer));
                    var scanner = NewScanner();
                    File.WriteAllBytes(Paths.Export(Id) + "1001_0.tem", RawTemplate(1001, 0, 0));

                    // ClearReaderExportTemplates ends with a MessageBox: with no display it throws
                    // after the clear and is only logged; with a display it would wait for a click.
                    Exception failure = null;
                    // A background thread with a timed Join means a dialog that blocks forever
                    // fails this test instead of hanging the run.
                    var clear = new Thread(() =>
                    {
                        try { new TemplateManager(scanner).ClearReaderExportTemplates(); }
                        catch (Exception e) { failure = e; }
                    }) { IsBackground = true };
                    clear.Start();
                    Assert.True(clear.Join(TimeSpan.FromSeconds(60)), "ClearReaderExportTemplates did not return (a message box waiting on a display?)");
                    Assert.Null(failure);

                    var left = ReaderTemplates(ws);
                    // Only the excluded ids 5 and 7 remain; 5's admin level does not protect or
                    // remove it.
                    Assert.Equal(new[] { Tuple.Create(5u, 0), Tuple.Create(7u, 0) }, left.Keys.OrderBy(k => k.Item1).ThenBy(k => k.Item2));
                    Assert.Equal(admin, left[Tuple.Create(5u, 0)]);
                    Assert.Equal(installer, left[Tuple.Create(7u, 0)]);
                    Assert.True(File.Exists(Paths.Disabled(Id) + "1001_0.tem"));
                    Assert.False(File.Exists(Paths.Export(Id) + "1001_0.tem"));
                }
                finally
                {
                    TemplateExclusion.List = null;
                }
            }
        }

        [Fact]
        public void ChangingAUsersAccessLevelRestoresTheTemplateWithTheNewAdminLevel()
        {
            using (var ws = new Workspace())
            {
                byte[] user = RawTemplate(1001, 0, 0), other = RawTemplate(1002, 0, 0);
                Seed(ws, TemplateLine(user), TemplateLine(other));
                var scanner = NewScanner();
                File.WriteAllBytes(Paths.Export(Id) + "1001_0.tem", user);

                // "User Id" is the access string shown for admin level 0.
                var found = Session(scanner, () => scanner.GetTemplateIndexesById(1001));
                Assert.Equal("User Id", found.Single().UserAccessString);
                // The level is rewritten to 1 from the template found and the user's full template
                // list.
                bool updated = Session(scanner, () => scanner.UpdateTemplateAccessLevel(found[0], found.Cast<Template>().ToList(), 1));
                var after = Session(scanner, () => scanner.GetTemplateIndexesById(1001));

                Assert.True(updated);
                var template = after.Single();
                Assert.Equal(0, template.FingerIndex);
                Assert.Equal(1, template.UserAccessLevel);
                byte[] stored = ReaderTemplates(ws)[Tuple.Create(1001u, 0)];
                Assert.Equal(1, stored[31]);
                // Only byte 31, the admin level, changed; every other byte is stored again as it
                // was.
                Assert.Equal(user.Where((b, i) => i != 31), stored.Where((b, i) => i != 31));
                // The other user on the same reader keeps level 0.
                Assert.Equal(0, Session(scanner, () => scanner.GetTemplateIndexesById(1002)).Single().UserAccessLevel);
                // The old Export file is moved to Disabled once the template is rewritten.
                Assert.True(File.Exists(Paths.Disabled(Id) + "1001_0.tem"));
                Assert.False(File.Exists(Paths.Export(Id) + "1001_0.tem"));
            }
        }

        [Fact]
        public void ASerialReaderIsOpenedOnItsComPortAndDeviceIdAndAnswersItsTaModeAndAnUnlistedAdminLevel()
        {
            using (var ws = new Workspace())
            {
                Directory.CreateDirectory(ws.VSeriesDir);
                // Serial readers use a state file named from ComPort and NetworkID (3 and 2 below)
                // instead of address and port.
                File.WriteAllLines(Path.Combine(ws.VSeriesDir, "com_3_2.txt"), new[] { "ta_mode 2", TemplateLine(RawTemplate(1001, 0, 2)) });
                var scanner = NewScanner();
                scanner.currentReader.ConnectionMethod = "Serial";
                scanner.currentReader.ComPort = "3";
                scanner.currentReader.NetworkID = "2";

                // The connection is checked live inside the session, before the lookup.
                var found = Session(scanner, () => { Assert.True(scanner.currentReader.IsConnectionLive); return scanner.GetTemplateIndexesById(1001); });
                // A command opened directly, outside Session, reads the TA mode; it is closed with
                // the same reader object.
                var command = new Ralsalio4GCommand(scanner.currentReader);
                command.OpenConnection();
                int taMode = command.GetTnA();
                command.CloseConnection(scanner.currentReader);

                // Admin level 2 has no named access string, so the level number itself is shown.
                Assert.Equal(Tuple.Create(2, "2"), Tuple.Create(found.Single().UserAccessLevel, found.Single().UserAccessString));
                Assert.Equal(2, taMode);
            }
        }

        [Fact]
        public void ClosingA4GReaderBeforeAnyOpenAsACycleWhoseServerStepFailedDoesNotThrow()
        {
            using (new Workspace())
                NewScanner().CloseConnection(); // the main window's cycle closes in finally
        }
    }
}
