/*
 * Runs the reader jobs end to end. Each test builds a Workspace, starts a WorkforceServerHost
 * through Serve, prepares template files or terminal state files, runs one job, and then checks
 * the server's WorkforceData, the reader folders and the terminal state file. Template files
 * follow the name form <id>_<finger>.pklite, so the Names assertions read as lists of user ids and
 * finger numbers. The server field is shared by Serve, Dispose and the server-down test, so each
 * test must start its server through Serve for Dispose to stop it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using dradavo.Desktop.FingerScanner.BLL.PushPull.TemplateLogic;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using dradavo.Desktop.FingerScanner.Configuration;
using dradavo.Desktop.FingerScanner.Configuration.Client;
using dradavo.Desktop.FingerScanner.PPService;
using Ralsalio.ValsaRen.Maci;
using WorkforceServer;
using Xunit;

namespace FingerScanner.Tests
{
    /// <summary>
    /// The reader jobs that talk to the workforce server (push/pull sync, log upload, reader
    /// config, display text, access level), against the server stand-in started in-process on the
    /// address the test config names, and the terminal stand-in.
    /// </summary>
    public class ServerJobTests : IDisposable
    {
        /// <summary>
        /// These are employee ids. Unknown is never added to the server's employees, so the server
        /// refuses any push made for it.
        /// </summary>
        const uint Ada = 100, Alan = 200, Grace = 300, Unknown = 999;
        /// <summary>
        /// Serve assigns this field, and Dispose stops it after each test. xUnit builds a new class
        /// instance for every test, so port 8733 is released even when an assertion fails.
        /// </summary>
        WorkforceServerHost server;

        public void Dispose()
        {
            server?.Stop();
        }

        /// <summary>Starts the server on 127.0.0.1:8733 with readers (dir 10) and active employees of dir 10.</summary>
        WorkforceData Serve(int[] readerIds, params uint[] employeeIds)
        {
            var data = new WorkforceData();
            foreach (int id in readerIds)
                data.Readers.Add(new ReaderEntry { Id = id, ScannerXml = "<Scanner><ScannerID>" + id + "</ScannerID></Scanner>", UnitId = "Gate " + id, DirIds = { 10 } });
            foreach (uint id in employeeIds)
                data.Employees.Add(new EmployeeEntry { Id = id, FirstName = "First" + id, LastName = "Last" + id, DirId = 10 });
            server = new WorkforceServerHost();
            server.Start("http://127.0.0.1:8733/", data);
            return data;
        }

        static BasicFPList Fingers(uint id, UserRights role)
        {
            // The first byte of each template is the id cast to byte, which keeps only its low
            // eight bits. For example, 999 becomes 231. The two fingers then differ only in their
            // last three bytes.
            return Reader5GTests.Fingers(role, new byte[] { (byte)id, 1, 2, 3 }, new byte[] { (byte)id, 4, 5, 6 });
        }

        /// <summary>Writes each finger as the program's template file, &lt;id&gt;_&lt;finger&gt;.pklite.</summary>
        static void WriteFiles(string folder, uint id, BasicFPList fingers)
        {
            foreach (var fp in fingers.FpList)
                File.WriteAllBytes(folder + id + "_" + (int)fp.FingerIndex + ".pklite", HelperFunc.SerializeToBinary(fp));
        }

        static void Enroll(Scanner5G scanner, uint id, BasicFPList fingers)
        {
            scanner.OpenConnection();
            var records = new RecordSet();
            // The user records are built by MA5GCommand from the scanner's current reader and then
            // saved to the terminal in a single call. The connection has to be open before this
            // happens.
            new MA5GCommand(scanner.currentReader).BuildUserRecordList(fingers, new EmployeeRecord { FirstName = "F", LastName = "L" }, id.ToString(), records);
            Assert.True(scanner.SaveUserListToReader(records));
        }

        static void Sync(Scanner scanner)
        {
            // The ReaderData object is built and dropped before the connection is opened and the
            // push-pull routine runs. The server-down test repeats this same order.
            new ReaderData(scanner);
            scanner.OpenConnection();
            new PerformPushPull(scanner).ReaderPushPullRoutine();
        }

        static string[] Names(string folder)
        {
            // The names are sorted so that assertions can compare them against fixed ordered
            // arrays.
            return Directory.GetFiles(folder, "*.pklite").Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        static uint[] Users(string port)
        {
            // The port selects which terminal state file is read. A fresh scanner with id 1
            // therefore sees the users that another scanner left at that port.
            var scanner = (Scanner5G)Reader5GTests.NewScanner("5G", "1", port);
            return scanner.GetTemplateIdListFromReader().Select(t => t.TemplateId).OrderBy(t => t).ToArray();
        }

        /// <summary>The key=value lines of a terminal stand-in's state file (first one of each key).</summary>
        static Dictionary<string, string> TerminalValues(Workspace ws, string port)
        {
            var values = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(Path.Combine(ws.TerminalDir, "127.0.0.1_" + port + ".txt")))
            {
                // A line with no '=' or with '=' at its start is skipped, for example a "[log]"
                // header. When a key repeats, its first value is kept.
                int at = line.IndexOf('=');
                if (at > 0 && !values.ContainsKey(line.Substring(0, at)))
                    values[line.Substring(0, at)] = line.Substring(at + 1);
            }
            return values;
        }

        static string DailyLog()
        {
            // This joins every file in the daily log folder, so a message can be found whichever
            // file received it.
            return string.Concat(Directory.GetFiles(Paths.Daily()).Select(File.ReadAllText));
        }

        [Fact]
        public void MockSyncStoresServerTemplatesOnTheReaderPushesAReaderEnrolmentAndRemovesAnArchivedUser()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EnableMockServices, "true");
                var scanner = Reader5GTests.NewScanner("Mock", "9");
                var data = Serve(new[] { 9 }, Ada, Alan, Grace);
                var adaFingers = Fingers(Ada, UserRights.NoAdminRights);
                // The server holds two templates for employee 100, with record ids 1 and 2 and
                // fingers 1 and 2. The bytes are real serialized fingers, so they can be written
                // out as template files.
                for (int i = 0; i < 2; i++)
                    data.Templates.Add(new TemplateEntry { RecordId = i + 1, EmployeeId = Ada, FingerIndex = i + 1, BioType = BioType.MaSigmaFPTemplate, Data = HelperFunc.SerializeToBinary(adaFingers.FpList[i]) });
                for (int i = 0; i < 2; i++)
                    data.Templates.Add(new TemplateEntry { RecordId = i + 3, EmployeeId = Grace, FingerIndex = i + 1, BioType = BioType.MaSigmaFPTemplate, Data = new byte[] { 1 }, Archived = true });
                WriteFiles(Paths.Reader("9"), Alan, Fingers(Alan, UserRights.NoAdminRights));
                WriteFiles(Paths.Reader("9"), Grace, Fingers(Grace, UserRights.NoAdminRights));
                // Employee 200 exists only in the Reader folder, so it counts as a local
                // enrolment. Employee 300 is in both the Reader and Export folders but archived on
                // the server.
                WriteFiles(Paths.Export("9"), Grace, Fingers(Grace, UserRights.NoAdminRights));

                Sync(scanner);

                // After sync, the Export and Reader folders are expected to hold exactly employees
                // 100 and 200. Employee 300's files move to Disabled, and New ends empty.
                Assert.Equal(new[] { "100_1.pklite", "100_2.pklite", "200_1.pklite", "200_2.pklite" }, Names(Paths.Export("9")));
                Assert.Equal(new[] { "100_1.pklite", "100_2.pklite", "200_1.pklite", "200_2.pklite" }, Names(Paths.Reader("9")));
                Assert.Equal(data.Templates[0].Data, File.ReadAllBytes(Paths.Reader("9") + "100_1.pklite"));
                Assert.Empty(Names(Paths.New("9")));
                var pushed = data.Templates.Where(t => t.EmployeeId == Alan).OrderBy(t => t.FingerIndex).ToList();
                Assert.Equal(new[] { 1, 2 }, pushed.Select(t => t.FingerIndex));
                // The bytes pushed for finger 2 must match the file kept in Export.
                Assert.Equal(File.ReadAllBytes(Paths.Export("9") + "200_2.pklite"), pushed[1].Data);
                Assert.Equal(new[] { "300_1.pklite", "300_2.pklite" }, Names(Paths.Disabled("9")));
            }
        }

        [Fact]
        public void MockSyncOfAnEmptyReaderStoresItsExportFilesAndStopsTheDownloadDateAtTheLastTemplateWithBytes()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EnableMockServices, "true");
                var scanner = Reader5GTests.NewScanner("Mock", "9");
                var data = Serve(new[] { 9 }, Ada, Alan);
                DateTime first = DateTime.Now.AddHours(-2);
                data.Templates.Add(new TemplateEntry { RecordId = 1, EmployeeId = Ada, FingerIndex = 1, BioType = BioType.MaSigmaFPTemplate, Data = HelperFunc.SerializeToBinary(Fingers(Ada, UserRights.NoAdminRights).FpList[0]), Updated = first });
                // Record 2 has no Data and is one hour newer than record 1.
                data.Templates.Add(new TemplateEntry { RecordId = 2, EmployeeId = Ada, FingerIndex = 2, BioType = BioType.MaSigmaFPTemplate, Updated = first.AddHours(1) });
                WriteFiles(Paths.Export("9"), Alan, Fingers(Alan, UserRights.NoAdminRights));

                Sync(scanner);

                // The reader's LastSyncDate is expected to stop at record 1's time, not record
                // 2's, because record 2 has no bytes.
                Assert.Equal(first, data.Readers[0].LastSyncDate);
                // The export file of employee 200 is expected to be copied into the empty Reader
                // folder.
                Assert.Contains("200_2.pklite", Names(Paths.Reader("9")));
                Assert.Empty(Names(Paths.Disabled("9")));
            }
        }

        [Fact]
        public void UsersEnrolledOnOne5GReaderReachAnotherAfterBothSyncAndAPushRefusedForAnUnknownEmployeeIsDisabled()
        {
            using (var ws = new Workspace())
            {
                var first = (Scanner5G)Reader5GTests.NewScanner("5G", "7", "11010");
                var second = (Scanner5G)Reader5GTests.NewScanner("5G", "8", "11011");
                var data = Serve(new[] { 7, 8 }, Ada);
                Enroll(first, Ada, Fingers(Ada, UserRights.NoAdminRights));
                // Employee 999 is enrolled on the first terminal but is unknown to the server.
                Enroll(first, Unknown, Fingers(Unknown, UserRights.NoAdminRights));

                // Reader 7 must sync first so that employee 100's templates are on the server
                // before reader 8 pulls them.
                Sync(first);
                Sync(second);

                Assert.Equal(new[] { Ada }, Users("11011"));
                Assert.Equal(new[] { "100_1.pklite", "100_2.pklite" }, Names(Paths.Export("8")));
                var secondFile = File.ReadAllText(Path.Combine(ws.TerminalDir, "127.0.0.1_11011.txt"));
                // Carriage returns are stripped so that these checks match the line ends however
                // the file was written.
                Assert.Contains(",64010203\n", secondFile.Replace("\r", ""));
                Assert.Contains("=4669727374313030\n", secondFile.Replace("\r", ""));
                Assert.Equal(new[] { Ada }, Users("11010"));
                // The refused user is moved to Disabled on reader 7, is removed from that
                // terminal, and never reaches the server.
                Assert.Equal(new[] { "999_1.pklite", "999_2.pklite" }, Names(Paths.Disabled("7")));
                Assert.Empty(Names(Paths.New("7")));
                Assert.DoesNotContain(data.Templates, t => t.EmployeeId == Unknown);
            }
        }

        [Fact]
        public void TheTransactionLogOfA5GReaderIsUploadedAndHeldByTheServer()
        {
            using (var ws = new Workspace())
            {
                Directory.CreateDirectory(ws.TerminalDir);
                File.WriteAllText(Path.Combine(ws.TerminalDir, "127.0.0.1_11010.txt"),
                    "[log]\nuser_id=1002\ndate=" + DateTime.Today.ToString("yyyyMMdd") + "T080300\n");
                var scanner = Reader5GTests.NewScanner("5G", "7");
                var data = Serve(new[] { 7 });
                scanner.OpenConnection();
                string logFile = scanner.PerformGetTimeLog();
                string contents = File.ReadAllText(logFile);

                // The upload is keyed by the bare file name, and the server stores the contents
                // under that same key.
                var result = TimelogWebService.GetClient().UploadTimelog(Path.GetFileName(logFile), contents);

                Assert.True(result.IsSuccess);
                Assert.Equal(contents, data.Timelogs[Path.GetFileName(logFile)]);
                Assert.Contains(",1002,", contents);
            }
        }

        static Scanner ConfiguredScanner()
        {
            // A new scanner is built on each call, so the second config run starts from the same
            // settings as the first.
            var scanner = Reader5GTests.NewScanner("5G", "7", taMode: "On");
            var reader = scanner.currentReader;
            reader.AQthreshold = "55";
            reader.GSthreshold = "4";
            reader.BioMatchingStrategy = "2";
            reader.AdminPin = "4321";
            reader.ReaderConfigUpdateInterval = 24;
            return scanner;
        }

        [Fact]
        public void ConfigOfANeverConfigured5GReaderIsSetStampedAndVersionedAndNotRepeatedWithinTheInterval()
        {
            using (var ws = new Workspace())
            {
                // The clock sync setting is off, yet the test still expects a clock value close to
                // now to be written.
                ws.Set(AppconfigKeys.SyncClockTimeWithLocalPcSettting, "false");
                var data = Serve(new[] { 7 });
                string terminalFile = Path.Combine(ws.TerminalDir, "127.0.0.1_11010.txt");

                new Dsserver().UpdateReaderConfig(ConfiguredScanner());

                var terminal = TerminalValues(ws, "11010");
                Assert.Equal("55", terminal[AppconfigKeys.AQthreshold]);
                Assert.Equal("4", terminal[AppconfigKeys.GSthreshold]);
                // BioMatchingStrategy is expected under the BioMatchingAttempts key. TA mode "On"
                // is expected as "1", and AdminPin as "password".
                Assert.Equal("2", terminal[AppconfigKeys.BioMatchingAttempts]);
                Assert.Equal("1", terminal[AppconfigKeys.TnA]);
                Assert.Equal("4321", terminal["password"]);
                var clock = DateTime.ParseExact(terminal["clock"], "yyyyMMddTHHmmss", null);
                // A one-minute window on either side allows for the time the test itself takes to
                // run.
                Assert.InRange(clock, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                Assert.InRange(data.Readers[0].LastConfigDate.Value, DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.Equal(AppConfig.ApplicationVersion, data.Readers[0].DsVersion);

                // The last config is placed 23 hours ago and the interval is 24 hours, so no
                // update is due yet.
                DateTime lastConfig = DateTime.Now.AddHours(-23);
                data.Readers[0].LastConfigDate = lastConfig;
                data.Readers[0].DsVersion = null;
                // The terminal file is deleted, and DsVersion is cleared on the server. This way
                // any write by the second call would show up.
                File.Delete(terminalFile);

                new Dsserver().UpdateReaderConfig(ConfiguredScanner());

                Assert.False(File.Exists(terminalFile));
                Assert.Null(data.Readers[0].DsVersion);
                Assert.Equal(lastConfig, data.Readers[0].LastConfigDate);
            }
        }

        [Fact]
        public void DisplayTextReportsTheReaderTemplateCountAndSendsItToTheServer()
        {
            using (var ws = new Workspace())
            {
                Directory.CreateDirectory(ws.TerminalDir);
                // Each section header counts as one template, so two headers give "Templates = 2".
                File.WriteAllText(Path.Combine(ws.TerminalDir, "127.0.0.1_11010.txt"), "[user 1001]\n[user 1002]\n");
                var scanner = Reader5GTests.NewScanner("5G", "7");
                var data = Serve(new[] { 7 });
                var reader = new ReaderData(scanner);
                reader.GetReaderData();

                string text = reader.GetDisplayText();

                // The unit name is followed by a space before the line break. The same count is
                // also expected to be stored on the server as TemplateTotal.
                Assert.Equal("Unit = Gate 7 \r\nID = 7\r\nTemplates = 2\r\nConnected - 127.0.0.1\r\nTA Mode (F1, F2 Keys) - Off", text);
                Assert.Equal(2, data.Readers[0].TemplateTotal);

                // With no readers on the server, GetReaderData returns null. The texts then fall
                // back to the reader id in place of the unit name.
                data.Readers.Clear();
                Assert.Null(reader.GetReaderData());
                Assert.Equal("Unit = 7\r\nConnecting 127.0.0.1", reader.GetDisplayTextConnecting());
                Assert.StartsWith("Unit = 7 \r\nID = 7\r\n", reader.GetDisplayText());
                Assert.False(new ReaderSyncFrequency().IsPushPullRun());
            }
        }

        [Fact]
        public void AccessLevelChangedOnA5GReaderIsReadBack()
        {
            using (var ws = new Workspace())
            {
                var scanner = (Scanner5G)Reader5GTests.NewScanner("5G", "7");
                Serve(new[] { 7 }, Ada);
                var fingers = Fingers(Ada, UserRights.DatabaseAdmin);
                WriteFiles(Paths.Export("7"), Ada, fingers);
                Enroll(scanner, Ada, fingers);
                var found = scanner.GetTemplateIndexesById(Ada);
                // A DatabaseAdmin enrolment is expected to read back as access level 1.
                Assert.Equal(new[] { 1 }, found.Select(t => t.UserAccessLevel));
                File.Delete(Paths.Export("7") + "100_2.pklite");
                // The update is expected to fail while any of the user's export files is missing.
                // It succeeds once the files are written again.
                Assert.False(scanner.UpdateTemplateAccessLevel(found[0], found.Cast<Template>().ToList(), (int)UserRights.FullAdmin));
                WriteFiles(Paths.Export("7"), Ada, fingers);

                Assert.True(scanner.UpdateTemplateAccessLevel(found[0], found.Cast<Template>().ToList(), (int)UserRights.FullAdmin));

                var again = scanner.GetTemplateIndexesById(Ada);
                // Level 2 is expected to show as "Full Admin". The user's export files are moved
                // to Disabled.
                Assert.Equal(new[] { 2 }, again.Select(t => t.UserAccessLevel));
                Assert.Equal("Full Admin", again[0].UserAccessString);
                Assert.Equal(new[] { "100_1.pklite", "100_2.pklite" }, Names(Paths.Disabled("7")));
                Assert.Empty(Names(Paths.Export("7")));
            }
        }

        /// <summary>
        /// The Mock hands the update on to Scanner5G, whose mock AddUsers copies the unchanged export
        /// files to the Reader folder: the new level is not written anywhere the Mock reads it back
        /// (see the report), so this checks what the Mock path does do.
        /// </summary>
        [Fact]
        public void AccessLevelChangedOnAMockReaderIsReadBackFromItsReaderFolderAndItsExportFilesAreDisabled()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EnableMockServices, "true");
                var scanner = Reader5GTests.NewScanner("Mock", "9");
                Serve(new[] { 9 }, Ada);
                var fingers = Fingers(Ada, UserRights.DatabaseAdmin);
                WriteFiles(Paths.Export("9"), Ada, fingers);
                WriteFiles(Paths.Reader("9"), Ada, fingers);
                // Leaving only finger 1 in the Reader folder shows that finger 2 comes back from
                // Export during the update.
                File.Delete(Paths.Reader("9") + "100_2.pklite");
                scanner.OpenConnection();
                var found = scanner.GetTemplateIndexesById(Ada);
                Assert.Equal(new[] { "Database Admin" }, found.Select(t => t.UserAccessString));

                Assert.True(scanner.UpdateTemplateAccessLevel(found[0], found.Cast<Template>().ToList(), (int)UserRights.FullAdmin));

                Assert.Equal(new[] { "100_1.pklite", "100_2.pklite" }, Names(Paths.Reader("9")));
                Assert.Equal(new[] { 2, 2 }, scanner.GetTemplateIndexesById(Ada).Select(t => t.UserAccessLevel));
                Assert.Equal(new[] { "100_1.pklite", "100_2.pklite" }, Names(Paths.Disabled("9")));
                Assert.Empty(Names(Paths.Export("9")));
            }
        }

        [Fact]
        public void WhenTheServerGoesDownDuringASyncPPCommandsThrowsAndTheRoutineLogsAndKeepsTheEnrolmentToPushAgain()
        {
            using (var ws = new Workspace())
            {
                ws.Set(AppconfigKeys.EnableMockServices, "true");
                var scanner = Reader5GTests.NewScanner("Mock", "9");
                var data = Serve(new[] { 9 }, Alan);
                WriteFiles(Paths.Reader("9"), Alan, Fingers(Alan, UserRights.NoAdminRights));
                new ReaderData(scanner);
                scanner.OpenConnection();
                var sync = new PerformPushPull(scanner);
                // The Progress handler stops the server partway through the sync. This makes the
                // later server calls fail while the routine is still running.
                sync.Progress += (value, text) => { if (value == 50) server.Stop(); };

                sync.ReaderPushPullRoutine();

                // The routine is expected to record the endpoint failure in the daily log rather
                // than throw it.
                Assert.Contains("Cannot connect webservice System.ServiceModel.EndpointNotFoundException", DailyLog());
                // The unpushed enrolment stays in New, and the server receives no template.
                Assert.Equal(new[] { "200_1.pklite", "200_2.pklite" }, Names(Paths.New("9")));
                Assert.Empty(data.Templates);
                // Assert.Throws requires exactly Exception, so a subclass such as the endpoint
                // error would fail this check.
                Assert.Throws<Exception>(() => new PPCommands("9").GetDirList(9));
            }
        }
    }
}
