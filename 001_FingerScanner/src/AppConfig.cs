/*
 * Exposes the application's settings from the appSettings section as static properties. Each
 * getter reads ConfigurationManager.AppSettings on every access, and each setter hands the new
 * value to UpdateAppConfig under the matching AppconfigKeys key, so nothing is cached here.
 * Getters come in three shapes: flags compared against "true"/"True", numbers parsed with Convert
 * with a default when the key is absent, and web addresses built by prefixing the root service URL
 * to a relative part. Whether a missing key throws or falls back depends on whether the getter
 * calls ToString on the raw value before comparing or returning it.
 */
using System;
using System.Configuration;
using System.Reflection;
using dradavo.Desktop.FingerScanner.Configuration;
using dradavo.Desktop.FingerScanner.PPService;
using Newtonsoft.Json;

public  class AppConfig
{
    public  static Boolean IsFilterTransactionLog
    {
        get
        {
            // Only the exact spellings "true" and "True" give true, so "TRUE" or "1" read as
            // false. Calling ToString on the raw value throws NullReferenceException when the key
            // is absent.
            return (Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.FilterTransactionLog].ToString() == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.FilterTransactionLog].ToString() == "True")) ? true : false);
        }
        set
        {
            // This property keeps no value of its own; the write goes through
            // UpdateAppConfig.SaveBoolean, and every later read comes from AppSettings again.
            UpdateAppConfig.SaveBoolean(AppconfigKeys.FilterTransactionLog, value);
        }
    }

   
    /// <summary>
    /// Read-only, with the same parsing as IsFilterTransactionLog, so a missing key throws here
    /// too.
    /// </summary>
    public  static Boolean IsSyncClockDatetimeWithLocalPC        
        {
            get
            {
                return (Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.SyncClockTimeWithLocalPcSettting].ToString() == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.SyncClockTimeWithLocalPcSettting].ToString() == "True")) ? true : false);           
            }
        }

     
    public  static string DefaultScannerId
    {
        get 
        {
            // The stored text is returned unchanged; a missing key throws because of the ToString
            // call.
            return ConfigurationManager.AppSettings[AppconfigKeys.ScannerId].ToString();
         }
        set 
        { 
              UpdateAppConfig.SaveText(AppconfigKeys.ScannerId,value);
        }
    }

    public static String DsShutdownPassword
    {
        get
        {
            // There is no ToString here, so a missing key yields null instead of throwing.
            return ConfigurationManager.AppSettings[AppconfigKeys.DsShutdownPwd];
        }
    } 

    public  static string MobiusNetwork
    {
        get 
        {
            return ConfigurationManager.AppSettings[AppconfigKeys.MobiusWebaddressURL];
        }
        set 
        { 
            UpdateAppConfig.SaveText(AppconfigKeys.MobiusWebaddressURL,value);
        }
    }

    public  static string TimelogWebService
    {
        get
        {
            // The root and the relative address are joined with no separator inserted, so the root
            // must end with whatever separator the relative part needs: a root of "A/" and a
            // relative part of "B" give "A/B".
            return RootURLwebservice + ConfigurationManager.AppSettings[AppconfigKeys.TimelogWebserviceURL].ToString();
         }        
       
    }

    public  static string RootURLwebservice
    {
        get 
        {
            return ConfigurationManager.AppSettings[AppconfigKeys.RootWebserviceURL].ToString();
        }
            set 
        {
               UpdateAppConfig.SaveText(AppconfigKeys.RootWebserviceURL,value);
             
        }
    }

    public  static string PushPullWebserviceAddress
    {
        get
        {

            // This uses the same concatenation as TimelogWebService, with the push-pull relative
            // address in place of the timelog one.
            return RootURLwebservice + ConfigurationManager.AppSettings[AppconfigKeys.PushPullWebserviceURL].ToString();
     
        }
    }
     public static string TimelogWebserviceAddress
    {
        get
        {
            // The getter returns the root plus the stored relative part.
            return RootURLwebservice + ConfigurationManager.AppSettings[AppconfigKeys.TimelogWebserviceURL].ToString();

        }
         set 
        {
               // The setter saves the given value as-is under the relative key, so whatever is
               // passed in is what a later read appends to the root.
               UpdateAppConfig.SaveText(AppconfigKeys.TimelogWebserviceURL,value);
        }
    }

    /// <summary>
    /// Both credential getters return the stored text unchanged and throw when their key is
    /// missing.
    /// </summary>
    public  static string ServiceUserName
    {
        get
        {
            return ConfigurationManager.AppSettings[AppconfigKeys.Username].ToString();
        }
        set
        {
            UpdateAppConfig.SaveText(AppconfigKeys.Username, value);
        }
    }

    public  static string ServicePassword
    {
        get
        {
            return ConfigurationManager.AppSettings[AppconfigKeys.Password].ToString();
        }
        set
        {
            UpdateAppConfig.SaveText(AppconfigKeys.Password,value);
        }
    }

    public  static string ApplicationVersion
    {
        get
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }

    public  static string InstallationPath
    {
        get
        {
            return ConfigurationManager.AppSettings[AppconfigKeys.InstallationPath].ToString();
        }
    }

    public  static string ApplicationName
    {
        get
        {
            return ConfigurationManager.AppSettings[AppconfigKeys.AppName].ToString();
        }
    }

    public  static string ComputerConnection
    {
        get
        {
            // An absent key falls back to "Broadband", while an empty value is returned as empty.
            return ConfigurationManager.AppSettings[AppconfigKeys.InterConnection] == null ? "Broadband" : ConfigurationManager.AppSettings[AppconfigKeys.InterConnection].ToString();
        }
    }

    public static string PPExclusionCSVList
    {
        get
        {
            // Null and empty both collapse to "", so callers never receive null from this
            // property.
            return string.IsNullOrEmpty(ConfigurationManager.AppSettings[AppconfigKeys.PPExclusionList])
                    ? "" : ConfigurationManager.AppSettings[AppconfigKeys.PPExclusionList];
        }
    }

    public  static double IntervalMintues
    {
        get { return ConfigurationManager.AppSettings[AppconfigKeys.ServiceInterval] != null ? Convert.ToDouble(ConfigurationManager.AppSettings[AppconfigKeys.ServiceInterval]):0; }
        // The double is saved through SaveText, the same helper used for the string settings.
        set { UpdateAppConfig.SaveText(AppconfigKeys.ServiceInterval,value); }
    }

    public  static int StartIntervalMintues
    {
        get { return ConfigurationManager.AppSettings[AppconfigKeys.StartInterval] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.StartInterval]):0; }
    }

    public static Boolean EnableMockServices
    {
        get
        {
            return Convert.ToBoolean(ConfigurationManager.AppSettings[AppconfigKeys.EnableMockServices].ToString() == "true" ||
                    ConfigurationManager.AppSettings[AppconfigKeys.EnableMockServices].ToString() == "True" ? true : false);
        }
    }

    public static long MinDiskspaceRequiredForLog
    {
        // The property is declared long but parsed with Convert.ToInt32, so a stored value above
        // 2147483647 throws OverflowException. An absent key gives 100.
        get { return ConfigurationManager.AppSettings[AppconfigKeys.MinDiskspaceForLog] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.MinDiskspaceForLog]) : 100; }
        set { UpdateAppConfig.SaveText(AppconfigKeys.MinDiskspaceForLog,value); }
    }

    public  static int RemoveSuccessFolderLogFiles
    {
        // An absent key gives 60, the same default RemoveDailyFolderLogFiles uses.
        get { return ConfigurationManager.AppSettings[AppconfigKeys.RemoveSuccessFolderLog] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.RemoveSuccessFolderLog]) : 60; }
        set { UpdateAppConfig.SaveText(AppconfigKeys.RemoveSuccessFolderLog, value); }
    }

    public  static int AddUsersSigmaBatch
    {
        // The batch-size getters from here to RemoveUsersSigmaBatch all return 0 when their key is
        // absent, and throw FormatException on non-numeric text.
        get { return ConfigurationManager.AppSettings[AppconfigKeys.AddUsersInBatchSigma5G] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.AddUsersInBatchSigma5G]) : 0; }
    }

    public  static int AddUsers4GBatch
    {
        get { return ConfigurationManager.AppSettings[AppconfigKeys.AddUsersInBatch4GClock] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.AddUsersInBatch4GClock]) : 0; }
    }

    public  static int TemplateBatch
    {
        get { return ConfigurationManager.AppSettings[AppconfigKeys.TemplatesBatch] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.TemplatesBatch]) : 0; }
    }  

    public  static int ServerBatchSize
    {
        get { return ConfigurationManager.AppSettings[AppconfigKeys.ServerBatchSize] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.ServerBatchSize]) : 0; }
    }

    public  static int RemoveUsersSigmaBatch
    {
        get { return ConfigurationManager.AppSettings[AppconfigKeys.RemoveUsersInBatchSigma5GClock] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.RemoveUsersInBatchSigma5GClock]) : 0; }
    }

    public  static int RemoveDailyFolderLogFiles
    {
        get { return ConfigurationManager.AppSettings[AppconfigKeys.RemoveDailyLog] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.RemoveDailyLog]) : 60; }
        set { UpdateAppConfig.SaveText(AppconfigKeys.RemoveDailyLog,value); }

    }

    public  static PushPullSyncSettings TemplateSyncConfigAllOrNew
    {
        get
        {
            // Only the exact string "0" selects PullAllTemplate; any other value, including an
            // empty one, selects PullNewTemplate. A missing key throws.
            return (ConfigurationManager.AppSettings[AppconfigKeys.PushPullSyncType].ToString() == "0" ? PushPullSyncSettings.PullAllTemplate : PushPullSyncSettings.PullNewTemplate);
        }

        // This writes the same PushPullSyncType key that IsTemplateSyncConfigAllOrNew writes, so a
        // change through either property changes what both report.
        set { UpdateAppConfig.SaveInteger(AppconfigKeys.PushPullSyncType, value); }
    }

    public  static int DisplayTotalLogLines
    {
        // An absent key gives 300.
        get { return ConfigurationManager.AppSettings[AppconfigKeys.DisplayTotalLogLines] != null ? Convert.ToInt32(ConfigurationManager.AppSettings[AppconfigKeys.DisplayTotalLogLines]) : 300; }
    }

    public  static Boolean IsDsServerMode
    {
        get
        {
            // The raw value is compared without ToString, so unlike IsFilterTransactionLog a
            // missing key reads as false instead of throwing. The same holds for every flag below
            // that uses this pattern.
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.DsServerMode] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.DsServerMode] == "True") ? true : false);

        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.DsServerMode,value); }
    }

    /// <summary>
    /// This flag is read-only and has no setter.
    /// </summary>
    public  static Boolean IsServerForceSync
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.ServerForceSync] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.ServerForceSync] == "True") ? true : false);

        }
    }

    public  static Boolean EraseLog
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.EraseLog] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.EraseLog] == "True") ? true : false);

        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.EraseLog,value); }
    }

    public  static Boolean IsPushPullOn
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.PushPull] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.PushPull] == "True") ? true : false);

        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.PushPull,value); }
    }

    public  static Boolean IsTemplateSyncConfigAllOrNew
    {
        get
        {
            // The result is true exactly when TemplateSyncConfigAllOrNew yields PullAllTemplate,
            // that is, when the stored value is "0". It inherits that getter's throw on a missing
            // key.
            if (AppConfig.TemplateSyncConfigAllOrNew == PushPullSyncSettings.PullAllTemplate)
                return true;
            else
                return false;
        
           
        }
        // UpdateAppConfig.SaveInteger, not this property, decides how the bool is turned into the
        // stored text under PushPullSyncType.
        set { UpdateAppConfig.SaveInteger(AppconfigKeys.PushPullSyncType, value); }
    }

    public  static Boolean IsSyncRemovedTemplate
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.PushPullRemoveTemplateSync] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.PushPullRemoveTemplateSync] == "True") ? true : false);
        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.PushPullRemoveTemplateSync,value); }
    }

    public  static Boolean IsArchiveUpdateTemplate
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.UpdateTemplateFromReader] == "true" ||
                       ConfigurationManager.AppSettings[AppconfigKeys.UpdateTemplateFromReader] == "True") ? true : false);
        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.UpdateTemplateFromReader, value); }
    }

    /// <summary>
    /// The value is held only in memory and is never read from or written to configuration, so it
    /// starts false on every run.
    /// </summary>
    public  static Boolean IsServiceStarted { get; set; }

    public  static Boolean AutomaticStart
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.Autostart] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.Autostart] == "True") ? true : false);
        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.Autostart, value); }
    }

    public  static Boolean RunExe
    {
        get
        {
            // Unlike the other flags, only lowercase "true" counts; "True" and a missing key both
            // read as false.
            return (ConfigurationManager.AppSettings[AppconfigKeys.RunExe] == "true" ? true : false);
        }
    }

    public  static Boolean ReBoot
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.RestartApp] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.RestartApp] == "True") ? true : false);
        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.RestartApp, value); }
    }

    public  static Boolean DialUpDisconnect
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.DisconnectDialup] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.DisconnectDialup] == "True") ? true : false);
        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.DisconnectDialup, value); }
    }

    public  static Boolean AutoVersionUpdate
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.AutoVersionUpdate] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.AutoVersionUpdate] == "True") ? true : false);
        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.AutoVersionUpdate, value); }
    }

    public  static Boolean DebugMode
    {
        get
        {
            return Convert.ToBoolean((ConfigurationManager.AppSettings[AppconfigKeys.Debug] == "true" ||
                        ConfigurationManager.AppSettings[AppconfigKeys.Debug] == "True") ? true : false);
        }
        set { UpdateAppConfig.SaveBoolean(AppconfigKeys.Debug, value); }
    }
 }
