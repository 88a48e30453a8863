/*
 * Holds the application's process-wide static state (startup path, settings, log level and profile
 * address) and the startup sequence that fills it. InitCommon has to run first. It points the
 * logger at the per-user data folder, records the paths, picks the language provider, registers
 * the license profile, then loads the binary settings file. When that load yields null, it shows
 * the wizard, copies the template files into the data folder, builds default settings that refer
 * to those copies and saves them. The path helpers derive from LocalApplicationData plus the
 * application name, or from ApplicationStartupPath.
 */
using System;
using System.Windows.Forms;
using System.IO;
using AppointmentStyler;
using System.Reflection;

namespace Melridor
{
    [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
    public class ApplicationBase
    {
        public const string VERSION = "1.2.1.206";

        public static int _cc = 0;

        public static bool BETA = false;

        public const string TASK_STANDARD_REQUEST = "TaskInternational.html";
        public const string APPOINTMENT_STANDARD_REQUEST = "AppointmentInternational.html"; 

        public const string TASK_STANDARD_REQUEST_SUBJECT = "Task: ";
        public const string APPOINTMENT_STANDARD_REQUEST_SUBJECT = "Appointment: ";

        public const string Const_ApplicationName = "AppointmentStyler";
        
        public const string SettingsFileName = "settings.bin";

        public static string GetLicenseFileFullName()
        {
            // Joins by plain concatenation, so no separator is inserted between the two parts.
            // With the empty default path before InitCommon, the result is just the bare file
            // name.
            string licenseFileFullName = ApplicationStartupPath + MajorSettings.CONST_LICENSEFILE_NAME;
        
            return licenseFileFullName;
        }

        /// <summary>
        /// Starts as a fresh default instance. InitCommon replaces it with the loaded file, or with
        /// SetDefault's result when loading returns null.
        /// </summary>
        private static MajorSettings _Settings = new MajorSettings();

        public static MajorSettings Settings
        {
            get
            {
                return _Settings;
            }
            set
            {
                _Settings = value;
            }
        }

        /// <summary>
        /// Logger drops everything at None. It drops debug entries unless this is Debug or BETA is
        /// true.
        /// </summary>
        private static LogLevel _GlobalLogLevel = LogLevel.Full;

        public static LogLevel GlobalLogLevel
        {
            get
            {
                return _GlobalLogLevel;
            }
            set
            {
                _GlobalLogLevel = value;
            }
        }

        /// <summary>
        /// Set by InitCommon and copied into OwnAddress when default settings are built.
        /// </summary>
        public static string ProfileAddresses = "";

        public static string GetApplicationDataPath()
        {
            return Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Const_ApplicationName);
        }

        public static string GetTemplatesSourcePath()
        {
            return Path.Combine(ApplicationStartupPath, "Templates");
        } 
        public static string GetTemplatesTargetPath()
        {
            return Path.Combine(GetApplicationDataPath(), "Templates");
        }

        /// <summary>
        /// Empty until InitCommon runs. The templates source path and the license file name are
        /// built from it.
        /// </summary>
        public static string ApplicationStartupPath = "";

        public static void InitCommon(string basepath, string profileaddress)
        {
            // GetLogPath depends only on LocalApplicationData, so the log target is valid before
            // the paths below are set, and failures during the settings load can already be
            // logged.
            Logger.LogPath = GetLogPath();

            // path
            ApplicationStartupPath = basepath;


            // start-up address
            ProfileAddresses = profileaddress;

            // new language handling
            LanguageService.InitLanguageProvider(_language);

            // public type
            LicensePublicService.Init(new LSPROF());

            // Load Settings
            Settings = MajorSettings.LoadFromFile(GetApplicationDataPath() + "\\" + SettingsFileName);

            // Activate after Setttings!
            if (Settings != null)
            {
                // Reached only when the settings file was read and deserialized, so the license
                // check sees existing settings.
                LicensePublicService.CheckLicense();
            }
            else
            {
                // A null result means the file was missing or could not be deserialized, and this
                // is handled as a first run. The license profile values are cleared before the
                // wizard appears.
                LicensePublicService.SetLicenseProf("", "", "");

                // ShowDialog is modal, so the rest of startup waits until the wizard is closed.
                DialogWizard d = new DialogWizard();
                d.ShowDialog();

                // The copies must be in the target folder before SetDefault creates template
                // entries whose paths point there.
                CreateTemplatesTargetDirectory();
                
                Settings = SetDefault();

                // Writing the defaults means a later start finds a readable file and skips this
                // branch, provided the save succeeds.
                SaveSettings();
            }
        }

        /// <summary>
        /// Builds settings with exactly two templates, both pointing into the per-user Templates
        /// folder. For example, TemplateItem(path, "Task: ", false, true) gives
        /// AsStandardAppointment false and AsStandardTask true. The appointment entry gets the
        /// reverse flags.
        /// </summary>
        internal static MajorSettings SetDefault()
        {
            MajorSettings s = new MajorSettings();

            // create standard templates
            s.Templates.Add(new TemplateItem((Path.Combine(GetTemplatesTargetPath(), TASK_STANDARD_REQUEST)),
                TASK_STANDARD_REQUEST_SUBJECT, false, true));

            s.Templates.Add(new TemplateItem((Path.Combine(GetTemplatesTargetPath(), APPOINTMENT_STANDARD_REQUEST)),
                APPOINTMENT_STANDARD_REQUEST_SUBJECT, true, false));

            s.OwnAddress = ApplicationBase.ProfileAddresses;

            return s;
        }

        /// <summary>
        /// LanguageService matches only "us", and any other value also selects English.
        /// LSPROF.GetLanguage returns this field.
        /// </summary>
        public static string _language = "us";

        /// <summary>
        /// Copies each file from the install Templates folder into the per-user one. File.Copy
        /// without overwrite throws if a target file already exists. That exception, like any other
        /// here, ends the loop and is shown in a message box instead of being rethrown.
        /// </summary>
        public static void CreateTemplatesTargetDirectory()
        {
            try
            {
                Directory.CreateDirectory(GetTemplatesTargetPath());
                string[] templates = Directory.GetFiles(GetTemplatesSourcePath());

                foreach (string template in templates)
                {
                    FileInfo file = new FileInfo(template);
                    File.Copy(file.FullName, Path.Combine(GetTemplatesTargetPath(), file.Name));
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occured: " + ex.Message, Const_ApplicationName);
            }
        }

        /// <summary>
        /// FileMode.Create does not create missing directories, so the data folder is created
        /// first. The bool returned by SaveToFile is not checked.
        /// </summary>
        internal static void SaveSettings()
        {
            if (!Directory.Exists(GetApplicationDataPath()))
                Directory.CreateDirectory(GetApplicationDataPath());

            Settings.SaveToFile(GetApplicationDataPath() + "\\" + SettingsFileName);
        }

        public void CreateStandardTemplates()
        {

        }

        /// <summary>
        /// An empty args string selects the single-argument Process.Start overload. Any exception
        /// is logged, and false is returned instead of propagating.
        /// </summary>
        public static bool StartApplication(string p, string args)
        {
            try
            {
                if (args == "")
                    System.Diagnostics.Process.Start(p);
                else
                    System.Diagnostics.Process.Start(p, args);

                return true;
            }
            catch (Exception)
            {
                Logger.LogToFile("Unable to start" + p + " args:" + args);
            }

            return false;
        }

        /// <summary>
        /// The per-user log file. It does not depend on ApplicationStartupPath, so it is usable
        /// before InitCommon assigns that path.
        /// </summary>
        internal static string GetLogPath()
        {
            return Path.Combine(GetApplicationDataPath(), "log.txt");
        }
    }


    #region License tweak

    /// <summary>
    /// License profile passed to LicensePublicService.Init in InitCommon. It returns fixed values,
    /// and the remaining overrides forward to members of ApplicationBase and MajorSettings.
    /// </summary>
    public sealed class LSPROF : LS
    {
        public override string GetLicType(){ return "prof"; }
        public override string GetC_START(){ return "A3"; }
        public override string GetC_USER() { return "B3"; }
        public override string GetC_KEY() { return "C3"; }
        public override string GetC_VERSION() { return "E"; }
        public override string GetC_RUNSASPROFESSIONAL() { return "D3"; }
        public override string GetREFSTRING() { return "hijklmnopqrstuvwxyz .,-_abcdefg"; }
        public override string GetLICTEXT() { return "011000100000000011110"; }
        public override int GetADD_TO_CHECKSUM() { return 2853; }
        public override string GetSEP() { return "654"; }
        public override string GetLanguage() { return ApplicationBase._language; }
        /// <summary>
        /// The name is built from the application name plus a fixed suffix.
        /// </summary>
        public override string CONST_LICENSEFILE_NAME(){ return Const_ApplicationName() + "_license.rtf";}
        public override string CONST_RegistrationOK() { return Melridor.MajorSettings.CONST_RegistrationOK; }
        public override string CONST_WebLinkUpgradeFrom2() { return MajorSettings.CONST_WebLinkUpgradeFrom2; }
        public override string CONST_WebLinkLost() { return Melridor.MajorSettings.CONST_WebLinkLost; }
        public override string CONST_WebLinkBuy() { return Melridor.MajorSettings.CONST_WebLinkBuy; }
        public override string ApplicationStartupPath() { return Melridor.ApplicationBase.ApplicationStartupPath; }
        public override string VERSION() { return Melridor.ApplicationBase.VERSION; }
        public override string Const_ApplicationName() { return Melridor.ApplicationBase.Const_ApplicationName; }
    }

    #endregion
}
