// Stand-in for the maker's own LicensingCore library (Melridor.LS, Melridor.LicensePublicService,
// LicensingCore.Tools.Version1ToVersion2DeserializationBinder), which is not served by any registry.
// No licence server or key exists here: the service always refuses, so the add-in runs as the free version.
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Melridor
{
    /// <summary>
    /// The product's licence constants, given by the application.
    /// </summary>
    public abstract class LS
    {
        public abstract string GetLicType();
        public abstract string GetC_START();
        public abstract string GetC_USER();
        public abstract string GetC_KEY();
        public abstract string GetC_VERSION();
        public abstract string GetC_RUNSASPROFESSIONAL();
        public abstract string GetREFSTRING();
        public abstract string GetLICTEXT();
        public abstract int GetADD_TO_CHECKSUM();
        public abstract string GetSEP();
        public abstract string GetLanguage();
        public abstract string CONST_LICENSEFILE_NAME();
        public abstract string CONST_RegistrationOK();
        public abstract string CONST_WebLinkUpgradeFrom2();
        public abstract string CONST_WebLinkLost();
        public abstract string CONST_WebLinkBuy();
        public abstract string ApplicationStartupPath();
        public abstract string VERSION();
        public abstract string Const_ApplicationName();
    }

    public static class LicensePublicService
    {
        static LS _License;

        public static void Init(LS license)
        {
            _License = license;
        }

        public static string ApplicationName { get { return _License.Const_ApplicationName(); } }

        /// <summary>
        /// No licence can be validated here: always false.
        /// </summary>
        public static bool CheckLicense()
        {
            return HasFullPermissions();
        }

        /// <summary>
        /// Sets a licence; the stand-in accepts none and answers false.
        /// </summary>
        public static bool SetLicenseProf(string user, string key, string licenseType)
        {
            return false;
        }

        public static bool HasFullPermissions()
        {
            return false;
        }

        public static string GetLicenseOverview()
        {
            return "Free version: no licence is registered.";
        }

        public static void ActionRegister()
        {
            MessageBox.Show("Registration refused: no licence can be registered in this version.\r\n" +
                "Buy a licence at " + _License.CONST_WebLinkBuy(), ApplicationName);
        }

        public static void ActionTryProfessional(bool showMessage, bool silent)
        {
            MessageBox.Show("Trial refused: the professional version cannot be tried in this version.\r\n" +
                "Buy a licence at " + _License.CONST_WebLinkBuy(), ApplicationName);
        }

        public static void ActionSwitchToFree()
        {
            MessageBox.Show("The free version of " + ApplicationName + " " + _License.VERSION() + " is running.", ApplicationName);
        }
    }
}

namespace LicensingCore.Tools
{
    /// <summary>
    /// Binds each stored type name to the type loaded now, whatever assembly version the file names.
    /// </summary>
    public sealed class Version1ToVersion2DeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            string name = new AssemblyName(assemblyName).Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetName().Name == name ? assembly.GetType(typeName) : null;
                if (type != null)
                    return type;
            }
            return Type.GetType(typeName + ", " + name);
        }
    }
}
