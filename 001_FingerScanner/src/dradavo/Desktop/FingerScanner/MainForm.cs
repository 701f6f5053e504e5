/*
 * Builds the main window in code and, on Load, sets up the reader mode and lists the configured
 * readers. A Sync click or a tick of the Windows Forms timer runs RunCycle, which passes every
 * reader in turn through RunReaderCycle on one pool thread and blocks overlapping cycles. Work on
 * that thread reports back through SetStatus, ShowProgress and AddLogLine, which re-post
 * themselves to the UI thread. FindUser and SetLevel run on the UI thread and share the user found
 * by the last search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using dradavo.Desktop.FingerScanner.BLL.Abstract;
using dradavo.Desktop.FingerScanner.BLL.General;
using dradavo.Desktop.FingerScanner.BLL.PushPull;
using dradavo.Desktop.FingerScanner.BLL.PushPull.PushPullMain;
using dradavo.Desktop.FingerScanner.BLL.Scanners;
using dradavo.Desktop.FingerScanner.Configuration.Interface;
using dradavo.Desktop.FingerScanner.Configuration.Server;
using dradavo.Desktop.FingerScanner.ErrorProvide;
using dradavo.Desktop.FingerScanner.PPService;

namespace dradavo.Desktop.FingerScanner
{
    /// <summary>
    /// The main window: loads the readers of the current mode and runs one cycle per reader
    /// (server data, config, push/pull, transaction log, upload, status, heartbeat).
    /// </summary>
    public class MainForm : Form
    {
        private Panel panelTop = new Panel { Dock = DockStyle.Top, Height = 40 };
        private Panel panelLeft = new Panel { Dock = DockStyle.Left, Width = 160 };
        private Panel panelContent1 = new Panel { Dock = DockStyle.Top, Height = 110 };
        private Panel panelContent2 = new Panel { Dock = DockStyle.Top, Height = 70 };
        private Panel panelContent3 = new Panel { Dock = DockStyle.Fill };
        private Label lblDsmode = new Label { Left = 8, Top = 12, Width = 100 };
        private Button btnSync = new Button { Text = "Sync", Left = 110, Top = 8 };
        private Button btnClear = new Button { Text = "Clear reader", Left = 190, Top = 8, Width = 100 };
        private ListBox lstReaders = new ListBox { Dock = DockStyle.Fill };
        private Label lblStatus = new Label { Dock = DockStyle.Fill };
        private TextBox txtUserId = new TextBox { Left = 8, Top = 8, Width = 100 };
        private Button btnFind = new Button { Text = "Find", Left = 115, Top = 6 };
        private Label lblLevel = new Label { Left = 200, Top = 10, Width = 200 };
        private ComboBox cboLevel = new ComboBox { Left = 8, Top = 38, Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
        private Button btnSet = new Button { Text = "Set", Left = 175, Top = 36 };
        private ProgressBar progress = new ProgressBar { Dock = DockStyle.Top };
        private TextBox txtLog = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, ReadOnly = true };
        private ErrorProvider errorProvider = new ErrorProvider();
        private Timer timer = new Timer();

        private IDsmode mode;
        /// <summary>
        /// Holds one ReaderSyncFrequency per reader id, filled in LoadReaders. RunReaderCycle looks
        /// entries up by the same id.
        /// </summary>
        private Dictionary<string, ReaderSyncFrequency> frequencies = new Dictionary<string, ReaderSyncFrequency>();
        /// <summary>
        /// Stores the latest status text for each reader id. Only the selected reader's text is
        /// shown, and the others wait until it is selected.
        /// </summary>
        private Dictionary<string, string> statusTexts = new Dictionary<string, string>();
        /// <summary>
        /// Set by FindUser and read by SetLevel. SetLevel accepts it only while the id box still
        /// shows its TemplateId.
        /// </summary>
        private UserTemplate foundTemplate;
        private List<UserTemplate> foundTemplates;
        /// <summary>
        /// Read and written only on the UI thread: the click handler, the Forms timer tick, and the
        /// finally block after the await, which resumes on the UI synchronization context.
        /// </summary>
        private bool isCycleRunning;

        public MainForm()
        {
            Text = "FingerScanner";
            Width = 720;
            Height = 520;
            panelTop.Controls.AddRange(new Control[] { lblDsmode, btnSync, btnClear });
            panelLeft.Controls.Add(lstReaders);
            panelContent1.Controls.Add(lblStatus);
            panelContent2.Controls.AddRange(new Control[] { txtUserId, btnFind, lblLevel, cboLevel, btnSet });
            panelContent3.Controls.Add(txtLog);
            panelContent3.Controls.Add(progress);
            // Windows Forms docks the last added control first. panelTop therefore takes the full
            // top edge, panelLeft takes the left side below it, and the Fill panel added first
            // takes what remains. Inside panelContent3, progress is docked above txtLog for the
            // same reason.
            Controls.Add(panelContent3);
            Controls.Add(panelContent2);
            Controls.Add(panelContent1);
            Controls.Add(panelLeft);
            Controls.Add(panelTop);

            btnSync.Click += (s, e) => RunCycle();
            btnClear.Click += (s, e) => ClearReader();
            btnFind.Click += (s, e) => FindUser();
            btnSet.Click += (s, e) => SetLevel();
            lstReaders.SelectedIndexChanged += (s, e) => ShowStatus();
            timer.Tick += (s, e) => RunCycle();
            Load += (s, e) => LoadReaders();
        }

        private void LoadReaders()
        {
            // Creates the folders before any cycle writes to them. CreateDirectory does nothing
            // when a folder already exists.
            Directory.CreateDirectory(Paths.Outbox());
            Directory.CreateDirectory(Paths.Daily());
            Directory.CreateDirectory(Paths.Success());
            // Subscribes before the mode and readers load, so log lines written from here on
            // appear in txtLog.
            Writelog.Log.UpdateTextbox += AddLogLine;

            mode = FactoryDsmode.GetInstace();
            mode.SetDsmode(panelTop, panelLeft, panelContent1, panelContent2, panelContent3, lblDsmode);
            // Must follow SetDsmode, because the dictionary is loaded for that mode.
            ScannerDictionary.Load(mode, false);
            foreach (var id in ScannerDictionary.Get().Keys)
            {
                lstReaders.Items.Add(id);
                frequencies[id] = new ReaderSyncFrequency();
            }
            // Selects the first reader so ShowStatus has an id to show.
            if (lstReaders.Items.Count > 0)
                lstReaders.SelectedIndex = 0;

            AppConfig.IsServiceStarted = AppConfig.AutomaticStart;
            if (AppConfig.AutomaticStart)
            {
                // Converts minutes to milliseconds: 5 gives 300000. Math.Max keeps the interval at
                // 1 or more, because the timer rejects an interval below 1.
                timer.Interval = (int)Math.Max(1, AppConfig.IntervalMintues * 60000);
                timer.Start();
                // Runs the first cycle at once instead of after a full interval.
                RunCycle();
            }
        }

        private void AddLogLine(string line)
        {
            // The log event can fire on the cycle's pool thread. BeginInvoke queues the same call
            // on the UI thread without waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(AddLogLine), line);
                return;
            }
            var lines = txtLog.Lines.ToList();
            lines.Add(line);
            // Keeps only the newest DisplayTotalLogLines lines. With a limit of 200 and 201 lines,
            // the oldest one is dropped.
            if (lines.Count > AppConfig.DisplayTotalLogLines)
                lines.RemoveRange(0, lines.Count - AppConfig.DisplayTotalLogLines);
            txtLog.Lines = lines.ToArray();
            // Moves the caret to the end so the newest line scrolls into view.
            txtLog.SelectionStart = txtLog.TextLength;
            txtLog.ScrollToCaret();
        }

        private void ShowProgress(int value, string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int, string>(ShowProgress), value, text);
                return;
            }
            // Clamps the value to the bar's default range of 0 to 100, so 130 shows 100 and -5
            // shows 0. Setting a value outside that range would throw.
            progress.Value = Math.Max(0, Math.Min(100, value));
        }

        private void SetStatus(string scannerId, string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, string>(SetStatus), scannerId, text);
                return;
            }
            statusTexts[scannerId] = text;
            ShowStatus();
        }

        private void ShowStatus()
        {
            string text;
            var id = lstReaders.SelectedItem as string;
            // Shows an empty label when nothing is selected or the selected reader has no status
            // yet.
            lblStatus.Text = id != null && statusTexts.TryGetValue(id, out text) ? text : string.Empty;
        }

        private async void RunCycle()
        {
            // A tick or click that arrives while a cycle is still awaited returns at once, so
            // cycles never overlap.
            if (isCycleRunning)
                return;
            isCycleRunning = true;
            btnSync.Enabled = false;
            try
            {
                // Takes the reader list on the UI thread before the work moves to the pool.
                var scanners = ScannerDictionary.Get().Values.ToList();
                // Readers run one after another on a single pool thread. The await resumes on the
                // UI thread, so the finally block can touch the button.
                await Task.Run(() => scanners.ForEach(RunReaderCycle));
            }
            finally
            {
                isCycleRunning = false;
                btnSync.Enabled = true;
            }
        }

        /// <summary>
        /// One reader's cycle. A failure is logged and the next reader goes on.
        /// </summary>
        private void RunReaderCycle(Scanner scanner)
        {
            string id = scanner.currentReader.ScannerIDString;
            try
            {
                // The reader's data is read and a connecting status shown before the config update
                // and the connection opening.
                var reader = new ReaderData(scanner);
                reader.GetReaderData();
                SetStatus(id, reader.GetDisplayTextConnecting());
                mode.UpdateReaderConfig(scanner);
                scanner.OpenConnection();
                // && short-circuits, so IsPushPullRun is called only when push/pull is switched
                // on. frequencies must hold this id.
                if (AppConfig.IsPushPullOn && frequencies[id].IsPushPullRun())
                {
                    var pushPull = new PerformPushPull(scanner);
                    // The Progress event is raised on this pool thread, and ShowProgress marshals
                    // it to the UI.
                    pushPull.Progress += ShowProgress;
                    pushPull.ReaderPushPullRoutine();
                }
                bool isUploaded = UploadLog(scanner.PerformGetTimeLog());
                SetStatus(id, reader.GetDisplayText());
                // The heartbeat reports "NO LOG" both when there was no log and when the upload
                // did not succeed.
                new PPCommands(id).UpdateReaderHeartBeat(true, isUploaded, isUploaded ? "SUCCESS" : "NO LOG", scanner.currentReader.ScannerIDInteger);
            }
            catch (Exception ex)
            {
                Writelog.Log.add_log(string.Format("Reader {0} cycle failed: {1}", id, ex.Message));
            }
            finally
            {
                scanner.CloseConnection();
                scanner.ClearCommand();
            }
        }

        /// <summary>
        /// Uploads the log file named by a time log answer and moves it to the Success folder.
        /// The 4G answer carries the path after "SUCCESS: "; "FAILED..." and "SUCCESS: empty" give none.
        /// </summary>
        private bool UploadLog(string answer)
        {
            // Traced examples: "FAILED ..." returns false here. "SUCCESS: C:\logs\a.txt" gives at
            // 0 and file "C:\logs\a.txt". "SUCCESS: empty" gives file "empty", which normally
            // fails the File.Exists test below.
            if (string.IsNullOrEmpty(answer) || answer.StartsWith("FAILED"))
                return false;
            int at = answer.IndexOf("SUCCESS: ");
            // An answer without the marker is taken whole as the path.
            string file = at >= 0 ? answer.Substring(at + "SUCCESS: ".Length) : answer;
            if (!File.Exists(file))
                return false;
            var result = TimelogWebService.GetClient().UploadTimelog(Path.GetFileName(file), File.ReadAllText(file));
            Writelog.Log.add_log(string.Format("Upload {0}: {1}", Path.GetFileName(file), result.Message));
            if (!result.IsSuccess)
                return false;
            // The path is built by plain concatenation, so the folder string needs its trailing
            // separator. File.Move throws if a file of that name is already there, and the
            // exception reaches RunReaderCycle's catch.
            File.Move(file, Paths.Success() + Path.GetFileName(file));
            return true;
        }

        private Scanner SelectedScanner()
        {
            var id = lstReaders.SelectedItem as string;
            // The indexer throws if the listed id is no longer a key in the dictionary.
            return id == null ? null : ScannerDictionary.Get()[id];
        }

        private void ClearReader()
        {
            var scanner = SelectedScanner();
            if (scanner == null)
            {
                MessageBox.Show("Reader is not selected");
                return;
            }
            new TemplateManager(scanner).ClearReaderExportTemplates();
        }

        private void FindUser()
        {
            errorProvider.Clear();
            uint userId;
            var scanner = SelectedScanner();
            // uint.TryParse rejects empty, negative and non-numeric text before any connection is
            // opened.
            if (!uint.TryParse(txtUserId.Text, out userId))
            {
                new ErrorControl().DisplayError("Enter a numeric user id", txtUserId, ControlType.TextBox, errorProvider);
                return;
            }
            if (scanner == null)
            {
                MessageBox.Show("Reader is not selected");
                return;
            }
            try
            {
                scanner.OpenConnection();
                foundTemplates = scanner.GetTemplateIndexesById(userId);
                // FirstOrDefault gives null for an empty list, which shows "User not found".
                foundTemplate = foundTemplates.FirstOrDefault();
                cboLevel.Items.Clear();
                foreach (var level in scanner.GetAccessLevels())
                    cboLevel.Items.Add(new KeyValuePair<int, string>(level.Key, level.Value));
                cboLevel.DisplayMember = "Value";
                lblLevel.Text = foundTemplate == null ? "User not found" : foundTemplate.UserAccessString;
            }
            finally
            {
                scanner.CloseConnection();
                scanner.ClearCommand();
            }
        }

        private void SetLevel()
        {
            errorProvider.Clear();
            // The comparison uses text, so after finding user 42, typing 43 or even "042" fails
            // here. "042" parses to 42, but TemplateId gives "42".
            if (foundTemplate == null || foundTemplate.TemplateId.ToString() != txtUserId.Text)
            {
                new ErrorControl().DisplayError("Find the user first", txtUserId, ControlType.TextBox, errorProvider);
                return;
            }
            if (cboLevel.SelectedItem == null)
            {
                new ErrorControl().DisplayError("Select an access level", cboLevel, ControlType.ComboBox, errorProvider);
                return;
            }
            var scanner = SelectedScanner();
            var level = (KeyValuePair<int, string>)cboLevel.SelectedItem;
            try
            {
                scanner.OpenConnection();
                // Passes the found template together with all templates found for that user, plus
                // the chosen level's Key.
                bool isUpdated = scanner.UpdateTemplateAccessLevel(foundTemplate, foundTemplates.Cast<Template>().ToList(), level.Key);
                Writelog.Log.add_log(string.Format("Access level of {0} {1}", foundTemplate.TemplateId, isUpdated ? "set to " + level.Value : "not changed"));
            }
            finally
            {
                scanner.CloseConnection();
                scanner.ClearCommand();
            }
        }
    }
}
