/*
 * Defines the persisted user settings and the template entries they hold. MajorSettings is written
 * and read whole with BinaryFormatter, so its private fields, including the ArrayList of
 * TemplateItem objects, form the file format. Load failures are logged and reported as null, which
 * the startup code handles by creating defaults. The standard-template lookups and EnsureStandard
 * keep one entry flagged for appointments and one for tasks whenever the list is non-empty. Copy
 * yields an independent deep copy. The static strings hold file names, web link roots and the
 * error report body.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Reflection;
using System.Runtime.Serialization;
using LicensingCore.Tools;
using System.Runtime.Serialization.Formatters.Binary;

namespace Melridor
{
    /// <summary>
    /// Major settings for this application
    /// </summary>
    [Serializable]
    public class MajorSettings
    {
        /// <summary>
        /// Field initializers set every flag to true, the address to empty and the template list to
        /// empty.
        /// </summary>
        public MajorSettings()
        {
        }

        /// <summary>
        /// Deserializes the whole object graph through the given binder, which can map stored type
        /// names to types during reading. A missing file (FileMode.Open), a read error or a root
        /// object of another type all raise an exception. That exception is logged and null is
        /// returned.
        /// </summary>
        public static MajorSettings LoadFromFile(string path)
        {
            try
            {
                IFormatter fmt = new BinaryFormatter();
                fmt.Binder = new Version1ToVersion2DeserializationBinder();

                using (Stream stream = new FileStream(path, FileMode.Open))
                {
                    MajorSettings ms = (MajorSettings)fmt.Deserialize(stream);
                    stream.Close();

                    return ms;
                }
            }
            catch (Exception ex)
            {
                Logger.LogToFile("Load S FromFile bin:", ex);
            }

            return null;
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one, and FileShare.None blocks
        /// other access while writing. It returns true on success, and false after logging on any
        /// error.
        /// </summary>
        public bool SaveToFile(string path)
        {
            try
            {
                IFormatter fmt = new BinaryFormatter();
                fmt.Binder = new Version1ToVersion2DeserializationBinder();

                using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    fmt.Serialize(stream, this);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogToFile("Save s ToFile bin", ex);
            }
            return false;
        }

        /// <summary>
        /// Flags and address are copied as values. A new ArrayList receives TemplateItem.Copy of
        /// each entry, so changes to the copy's templates leave this instance untouched. Each
        /// copied template keeps the same _id. Entries are cast to TemplateItem, so any other
        /// object type throws.
        /// </summary>
        public MajorSettings Copy()
        {
            MajorSettings settings = new MajorSettings();
            settings.ConfirmAppointment = this.ConfirmAppointment;
            settings.ConfirmTask = this.ConfirmTask;
            settings.OnTask = this.OnTask;
            settings.OnAppointment = this.OnAppointment;
            settings._AsBCC = this._AsBCC;
            settings.OwnAddress = this.OwnAddress;

            settings._Templates = new ArrayList();

            for (int i = 0; i < this._Templates.Count; i++)
            {
                TemplateItem current = (TemplateItem)_Templates[i];
                settings._Templates.Add(current.Copy());
            }

            return settings;
        }

        #region internal variables

        /// <summary>
        /// BinaryFormatter stores these fields by name, so renaming, removing or retyping them
        /// changes what existing files deserialize into.
        /// </summary>
        bool _ConfirmAppointment = true;        
        bool _ConfirmTask = true;
        bool _OnAppointment = true;
        bool _OnTask = true;
        bool _AsBCC = true;

        string _OwnAddress = "";
        /// <summary>
        /// Holds TemplateItem objects. The lookups and Copy cast entries without checking their
        /// type.
        /// </summary>
        ArrayList _Templates = new ArrayList();

        #endregion

        #region public members

        // ConfirmAppointment => PopUp for new appointment email
        public bool ConfirmAppointment
        {
            get
            {
                return _ConfirmAppointment;
            }
            set
            {
                _ConfirmAppointment = value;
            }
        }

        public bool ConfirmTask
        {
            get
            {
                return _ConfirmTask;
            }
            set
            {
                _ConfirmTask = value;
            }
        }

        public bool OnAppointment
        {
            get
            {
                return _OnAppointment;
            }
            set
            {
                _OnAppointment = value;
            }
        }
     
        public bool OnTask
        {
            get
            {
                return _OnTask;
            }
            set
            {
                _OnTask = value;
            }
        }
     
        public bool AsBCC
        {
            get
            {
                return _AsBCC;
            }
            set
            {
                _AsBCC = value;
            }
        }
     
        public string OwnAddress
        {
            get
            {
                return _OwnAddress;
            }
            set
            {
                _OwnAddress = value;
            }
        }

        /// <summary>
        /// The getter exposes the live list, so callers such as SetDefault and RemoveTemplate
        /// change it directly. The setter replaces the reference.
        /// </summary>
        public ArrayList Templates
        {
            get
            {
                return _Templates;
            }
            set
            {
                _Templates = value;
            }
        }

        #endregion

        /// <summary>
        /// Returns the first entry in list order with AsStandardAppointment set. It returns null
        /// when the list is empty or nothing is flagged. Later flagged entries are not seen.
        /// </summary>
        internal TemplateItem GetStandardTemplateAppointment()
        {
            for (int i = 0; i < _Templates.Count; i++)
            {
                TemplateItem t = _Templates[i] as TemplateItem;
                if (!t.AsStandardAppointment)
                    continue;
                
                return t;
            }
            return null;
        }

        /// <summary>
        /// Same scan as the appointment lookup, but it tests AsStandardTask.
        /// </summary>
        internal TemplateItem GetStandardTemplateTask()
        {
            for (int i = 0; i < _Templates.Count; i++)
            {
                TemplateItem t = _Templates[i] as TemplateItem;
                if (!t.AsStandardTask)
                    continue;

                return t;
            }
            return null;
        }

        /// <summary>
        /// ArrayList.Remove compares with Equals, which TemplateItem does not override, so only the
        /// same instance is removed, not a copy. Example: with [A as appointment standard, B as
        /// task standard], removing A makes B the standard for both roles.
        /// </summary>
        internal void RemoveTemplate(TemplateItem ti)
        {
            Templates.Remove(ti);
            EnsureStandard();
        }

        /// <summary>
        /// Does nothing on an empty list, so both lookups can still return null afterwards.
        /// Otherwise it flags Templates[0] for any role that has no holder, and that one entry may
        /// end up with both flags.
        /// </summary>
        internal void EnsureStandard()
        {
            if (Templates.Count == 0)
                return;

            if (GetStandardTemplateAppointment() == null)
                ((TemplateItem)Templates[0]).AsStandardAppointment = true;

            if (GetStandardTemplateTask() == null)
                ((TemplateItem)Templates[0]).AsStandardTask = true;
        }

        public static string Const_Footer = "<p>This email was created by AppointmentStyler for Outlook. Visit us at: " +
            "<a href=\"http://www.vendor.example\">AppointmentStyler</a>!</p>";
            
        public static string SUPPORT_ADDRESS = "info@vendor.example";

        public static string CONST_FILENAME_NOPROFILES = "noprofiles.bin";
        
        public static string FILE_REDEMPTION_REGISTER = "register.bat";
            
        public static string FILE_FV_FREE_TAG = "fv";
        public static string FILE_FV_FREE_TAG_REG = "reg2";

        public static string FILE_VDR = "vdr.bin";
        public static string FILE_FV = "fv.bin";
        public static string FILE_XMLSETTINGS = "xml.bin";
        public static string FILE_DOCXPARSER = "docx.bin";



        // helpfile names
        public static string CONST_HELPFILE_NAME_EN = "appointmentstyler_help_en.chm";
        public static string CONST_HELPFILE_NAME_DE = "appointmentstyler_help_de.chm";

        public static string CONST_LICENSEFILE_NAME = "appointmentstyler_license.rtf";

        /// <summary>
        /// Static initializers run in textual order, so each link below is built once from this
        /// value. Reassigning CONST_ROOT later leaves them unchanged.
        /// </summary>
        public static string CONST_ROOT = "http://www.vendor.example/download/";

        public static string CONST_WebLinkLost = CONST_ROOT + "lost.php";
        public static string CONST_WebLinkBuy = CONST_ROOT + "buy.php";

        public static string CONST_HELP_ONLINE = CONST_ROOT + "help.php";

        public static string CONST_WebLinkHelpSyntax = CONST_ROOT + "help_syntax.php";

        public static string CONST_WebLinkOnlineSupport = CONST_ROOT + "onlinesupport.php";

        public static string CONST_WebLinkUpdate = CONST_ROOT + "Update.php";
        public static string CONST_WebLinkUpgradeFrom2 = CONST_ROOT + "UpgradeCenter_en.php";

        public static string CONST_WelcomeURL = CONST_ROOT + "welcome_en.php";
    
        public static string CONST_InstallWebLink = CONST_ROOT + "install.php";

        public static string CONST_VERSION_URI = CONST_ROOT + "latestversion.txt";

        public static string CONST_TrialURL_EN = CONST_ROOT + "trial_en.php";
        public static string CONST_TrialURL_DE = CONST_ROOT + "trial_de.php";

        public static string CONST_WebLinkFindMore = CONST_ROOT + "findmore.php";

        public static string CONST_RegistrationOK = CONST_ROOT + "register.php";

        /// <summary>
        /// Format string with a single {0} placeholder and no other braces. Reporting.SendReport
        /// fills it with GetReportString's text.
        /// </summary>
        public static string CONST_ErrorReportBody = "Product Report\r\n" +
            "**********************************************\r\n" +
            "<<Please add your comment here.>>\r\n" +
            "\r\n" +
            "<<Your name here.>>\r\n\r\n" +
            "\r\n" +
            "**********************************************\r\n" +
            "{0}" +
            "**********************************************\r\n" +
            "\r\n" +
            "Please note:\r\n" +
            "This mail or attached files may contain personal information about your software and hardware.\r\n" +
            "Feel free to review or delete any information included in this message before you send it to us!\r\n" +
            "\r\n" +
            "Thank you for your contribution!\r\n" +
            "Your Melridor Team\r\n";
    }
	
    /// <summary>
    /// One template entry: file path, display name, subject prefix and the two standard-role flags.
    /// It is serialized inside MajorSettings.
    /// </summary>
    [Serializable]
    public class TemplateItem
    {
        /// <summary>
        /// The parameterless constructor sets this from DateTime.Now.Ticks, and Copy carries it
        /// over. The path constructor does not chain to the parameterless one, so entries built
        /// with it keep the empty initial value.
        /// </summary>
        public string _id = "";

        public TemplateItem()
        {
            _id = DateTime.Now.Ticks.ToString();
        }

        /// <summary>
        /// The string form is the display name. For ...\Templates\TaskInternational.html it is
        /// TaskInternational.html.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
        
        /// <summary>
        /// Name is the file-name part of path, taken through FileInfo. FileInfo does not require
        /// the file to exist, but a malformed path string throws here.
        /// </summary>
        public TemplateItem(string path, string subject, 
            bool asStdAppointment, bool asStdTask)
        {
            _AsStandardAppointment = asStdAppointment;
            _AsStandardTask = asStdTask;
            _Filename = path;
            _Subject = subject;

            FileInfo fi = new FileInfo(path);
            Name = fi.Name;
        }

        #region internal variables
        
        bool _AsStandardAppointment = false;
        bool _AsStandardTask = false;
        
        string _Name = "";
        string _Filename = "";
        string _Subject = "";

        #endregion

        #region public members
        
        public bool AsStandardAppointment
        {
            get
            {
                return _AsStandardAppointment;
            }
            set
            {
                _AsStandardAppointment = value;
            }
        }

        public bool AsStandardTask
        {
            get
            {
                return _AsStandardTask;
            }
            set
            {
                _AsStandardTask = value;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public string Filename
        {
            get
            {
                return _Filename;
            }
            set
            {
                _Filename = value;
            }
        }

        public string Subject
        {
            get
            {
                return _Subject;
            }
            set
            {
                _Subject = value;
            }
        }

        #endregion

        public TemplateItem Copy()
        {
            // The parameterless constructor assigns a fresh _id, which is then overwritten below
            // so the copy keeps the source's identity.
            TemplateItem ti = new TemplateItem();
            ti.AsStandardAppointment = this.AsStandardAppointment;
            ti.AsStandardTask = this.AsStandardTask;
            ti.Filename = this.Filename;
            ti.Name = this.Name;
            ti.Subject = this.Subject;
            ti._id = this._id;
            return ti;
        }
    }

}
