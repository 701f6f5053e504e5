/*
 * Defines the names of configuration entries as static read-only properties, each returning a
 * fixed string literal, so callers write AppconfigKeys.X instead of repeating the text. No member
 * has a setter or holds state. The keys fall into families by prefix (dradavo.desktop.,
 * syrovexscan., dradavo.web.service., ucc., time_and_attendance. and others), plus a few with
 * underscores or no prefix.
 */
namespace dradavo.Desktop.FingerScanner.Configuration {
    /// <summary>
    /// The class is not static and can be instantiated, but every member is static and no instance
    /// state exists; the nested FaceDetection class groups two more keys.
    /// </summary>
    public class AppconfigKeys {
        /// <summary>
        /// Property names and key text don't always match: PushPullSyncType maps to
        /// ...PushPullTemplateSync and PushPullRemoveTemplateSync to
        /// ...PPSyncRemovedTemplateFromReader, so search by the string when tracing a setting.
        /// </summary>
        public static string PushPull { get { return "dradavo.desktop.PushPull"; } }

        public static string PushPullSyncType { get { return "dradavo.desktop.PushPullTemplateSync"; } }

        public static string PushPullRemoveTemplateSync { get { return "dradavo.desktop.PPSyncRemovedTemplateFromReader"; } }

        public static string UpdateTemplateFromReader { get { return "dradavo.desktop.UpdateTemplateFromReader"; } }

        public static string PPExclusionList { get { return "dradavo.desktop.PushPullExclusionList"; } }

        #region template key for servertemplate push
        /// <summary>
        /// These keys share the syrovexscan. prefix with the server batch keys below, not the
        /// dradavo.desktop prefix around them.
        /// </summary>
        public static string AddUsersInBatchSigma5G { get { return "syrovexscan.AddUsersInBatchSigma5G"; } }
        public static string AddUsersInBatch4GClock { get { return "syrovexscan.AddUsersInBatch4GClock"; } }
        public static string RemoveUsersInBatchSigma5GClock { get { return "syrovexscan.RemoveUsersInBatchSigma5GClock"; } }

        public static string TemplatesBatch { get { return "syrovexscan.ServerTemplateBatch"; } }
        /// <summary>
        /// This key is the TemplatesBatch text with .BatchSize appended, written out as a separate
        /// literal, so changing one string does not change the other; edit both to keep them
        /// paired.
        /// </summary>
        public static string ServerBatchSize { get { return "syrovexscan.ServerTemplateBatch.BatchSize"; } }
        #endregion template key for servertemplate push

        public static string AutoVersionUpdate { get { return "dradavo.desktop.AutoVersionUpdate"; } }

        public static string Debug { get { return "dradavo.desktop.DebugMode"; } }

        /// <summary>
        /// Its keys are reached as AppconfigKeys.FaceDetection.UserPhotoPolicy and use the ucc.
        /// prefix rather than either outer prefix.
        /// </summary>
        public static class FaceDetection {
            public static string UserPhotoPolicy { get { return "ucc.users_photo_policy"; } }
            public static string TerminalPhotoDetection { get { return "ucc.face_auth_rule"; } }
        }

        /// <summary>
        /// This key has no dotted prefix at all, unlike the keys around it.
        /// </summary>
        public static string EnableMockServices { get { return "EnableMockServices"; } }

        /// <summary>
        /// Syrovex specified Application key config
        /// </summary>
        public static string RestartApp { get { return "dradavo.desktop.ReBoot"; } }
        public static string DisconnectDialup { get { return "dradavo.desktop.DialUpDisconnect"; } }
        public static string Autostart { get { return "dradavo.desktop.AutomaticStart"; } }
        public static string EraseLog { get { return "dradavo.desktop.EraseLog"; } }
        public static string DisplayTotalLogLines { get { return "dradavo.desktop.DisplayLogNoOfLines"; } }

        /// <summary>
        /// Syrovex Specified syrovexscan key config
        /// </summary>
        public static string DsServerMode { get { return "syrovexscan.ServerMode"; } }
        public static string ServerForceSync { get { return "syrovexscan.ServerForceSync"; } }
        public static string DsShutdownPwd { get { return "syrovexscan.ShutDownPassword"; } }
        public static string SyncClockTimeWithLocalPcSettting { get { return "syrovexscan.SyncClocksDatetimeWithLocalPc"; } }
        public static string DailyLogDisplaymode { get { return "syrovexscan.DailyLogDisplayMode"; } }

        /// <summary>
        /// dradavo.desktop key config
        /// </summary>
        public static string ServiceInterval { get { return "dradavo.desktop.Interval"; } }
        public static string ScannerId { get { return "dradavo.desktop.ScannerID"; } }

        /// <summary>
        /// Only the key names live here; the credential values themselves are not held in this
        /// class.
        /// </summary>
        public static string Username { get { return "dradavo.web.service.Username"; } }
        public static string Password { get { return "dradavo.web.service.Password"; } }
        /// <summary>
        /// These four URL keys use underscores and a SyrovexScan_ form instead of dotted names.
        /// </summary>
        public static string MobiusWebaddressURL { get { return "SyrovexScan_Ping_Website"; } }
        public static string TimelogWebserviceURL { get { return "SyrovexScan_timelog_service"; } }
        public static string RootWebserviceURL { get { return "SyrovexScan_dradavo_web_service_Root"; } }
        public static string PushPullWebserviceURL { get { return "SyrovexScan_dradavo_web_service_PushPull"; } }

        public static string RunExe { get { return "dradavo.desktop.RunExe"; } }
        public static string StartInterval { get { return "dradavo.desktop.StartInterval"; } }
        public static string InterConnection { get { return "dradavo.desktop.InternetConnection"; } }
        public static string AppName { get { return "dradavo.desktop.ApplicationName"; } }
        public static string InstallationPath { get { return "dradavo.desktop.InstallPath"; } }
        public static string FilterTransactionLog { get { return "dradavo.desktop.FilterTransactionLog"; } }
        public static string MinDiskspaceForLog { get { return "dradavo.desktop.MinDiskSpaceForExtraction"; } }
        public static string RemoveSuccessFolderLog { get { return "dradavo.desktop.RemoveSuccessFolderLog"; } }
        public static string RemoveDailyLog { get { return "dradavo.desktop.RemoveDailyLog"; } }
        /// <summary>
        /// Each property returns only the key name under time_and_attendance., not a mode value.
        /// </summary>
        public static string TnA { get { return "time_and_attendance.tna_mode"; } }
        public static string TnAMandatory { get { return "time_and_attendance.tna_mandatory_mode"; } }

        /// <summary>
        /// Ralsalio Key config
        /// </summary>
        public static string AQthreshold { get { return "enroll.acquisition_threshold"; } }
        public static string GSthreshold { get { return "bio_security_settings.matching_threshold"; } }
        public static string BioMatchingAttempts { get { return "auth_param.additional_bio_check_nb_attempt"; } }
    }
}
