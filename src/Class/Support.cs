/*
 * Static helpers used across the program for text cleanup, number and date parsing and formatting,
 * the address checks that decide whether an email may be indexed, launching links and programs,
 * and querying network adapters. The class keeps no state, so its methods can be called in any
 * order. Many of them catch exceptions and fall back to an empty string, 0, -1, false or
 * DateTime.MinValue instead of throwing. IsIndexingAllowed delegates its address test to
 * IsProfileUserInvolved. VisitLink builds its URL through GetPersonalizedLink, which cleans the
 * user value with TrimURL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace Melridor {

    public class Support {

        /// <summary>
        /// Maps the .NET DayOfWeek, which starts at Sunday = 0, onto a Monday-first scale of 1 to
        /// 7, so Sunday becomes 7; any value outside the enum's named members falls through to 0.
        /// </summary>
        public static int GetDayOfWeekNumber(DayOfWeek d) {
            if (d == DayOfWeek.Monday) {
                return 1;
            }
            else if (d == DayOfWeek.Tuesday) {
                return 2;
            }
            else if (d == DayOfWeek.Wednesday) {
                return 3;
            }
            else if (d == DayOfWeek.Thursday) {
                return 4;
            }
            else if (d == DayOfWeek.Friday) {
                return 5;
            }
            else if (d == DayOfWeek.Saturday) {
                return 6;
            }
            else if (d == DayOfWeek.Sunday) {
                return 7;
            }
            return 0;
        }

        /// <summary>
        /// Null gives an empty string, and so does any value whose text begins with a minus sign;
        /// for example -5 gives "", while 5 gives "5".
        /// </summary>
        public static string GetNormalizedContent(object p) {
            string s;

            if (p == null) {
                return "";
            }
            s = p.ToString();
            if (s.StartsWith("-")) {
                return "";
            }
            return s;
        }

        /// <summary>
        /// Check that a filename is an image
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        internal static bool isImage(string filename) {
            // Only the ending of the name is compared, with no dot required, so "photo.JPG" and
            // also "xbmp" both match; video endings such as mpg and avi count here too.
            if (filename.ToLower().EndsWith("bmp") ||
                    filename.ToLower().EndsWith("mpg") ||
                    filename.ToLower().EndsWith("avi") ||
                    filename.ToLower().EndsWith("gif") ||
                    filename.ToLower().EndsWith("png") ||
                    filename.ToLower().EndsWith("tif") ||
                    filename.ToLower().EndsWith("tiff") ||
                    filename.ToLower().EndsWith("jpg")) {
                return true;
            }
            return false;
        }

        public static void DoEvents() {
            // Exceptions from pumping the message loop are swallowed so that callers in long loops
            // keep running.
            try {
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Determine if Outlook is running and close Outlook if close is set to true
        /// </summary>
        /// <param name="close">Set to true Outlook will be closed</param>
        /// <returns>true if Outlook is running</returns>
        public static bool IsOutlookRunning(bool close) {
            try {
                // Only the first process whose name contains "outlook" is considered, and it is
                // killed when close is true. Any failure, such as access being denied while
                // reading or killing a process, ends up returning false.
                Process[] plist = Process.GetProcesses();

                for (int i = 0; i < plist.Length; i++) {
                    if (plist[i].ProcessName.ToLower().Contains("outlook")) {
                        if (close) {
                            plist[i].Kill();
                        }
                        return true;
                    }
                }
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Used to determine if an email can be indexed. If profile does not include sensibility and assile chek is not allowed then return true.
        /// But if sensibility is not 0 then real check is performed.
        /// </summary>
        /// <param name="sensitivity"></param>
        /// <param name="indexSensibleData"></param>
        /// <returns></returns>
        internal static bool IsIndexingAllowed(string sensitivity, 
                String addressContent, 
                string[] ownerAddresses, 
                ArrayList profileAddresses, 
                bool checkSensibility, 
                bool indexSensibleData,
                bool includeAdditionalAddresses
            ) {
            // Checks run in order: no sensitivity check, or permission to index sensitive data,
            // allows indexing at once. Only a sensitivity other than "0" or empty then needs a
            // profile address in addressContent.
            if (!checkSensibility) {
                return true;
            }
            if (indexSensibleData) {
                return true;
            }
            if (sensitivity != "0" && sensitivity != "") {
                if (!IsProfileUserInvolved(addressContent, ownerAddresses, profileAddresses, includeAdditionalAddresses)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true if profile user is very involved.
        /// This means an email address of the profile user has to be present in the info string.
        /// Such an info string could be the From directory of an email.
        /// </summary>
        /// <param name="addressContent">If this content contains any source boost addresses return true</param>
        /// <param name="pprofileAddresses">A list which contains the profile addresses</param>
        /// <returns></returns>
        internal static bool IsProfileUserInvolved(String addressContent, string[] ownerAddresses, ArrayList pprofileAddresses, bool includeAdditionalAddresses) {
            // Matching is a case-insensitive substring search. An empty address entry matches any
            // content, because IndexOf of an empty string returns 0.
            string source = addressContent.ToLower();
            // A copy is made so that adding the owner addresses does not change the caller's
            // profile list.
            ArrayList profileAddresses = new ArrayList(pprofileAddresses);
            if (includeAdditionalAddresses) profileAddresses.AddRange(ownerAddresses);

            for (int i = 0; i < profileAddresses.Count; i++) {
                string sourceBoost = ((string)profileAddresses[i]);

                if (source.IndexOf(sourceBoost.ToLower()) != -1) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the string to a file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="content">The content which has to be stored in a file</param>
        public static void WriteTextFile(string filename, string content){
            StreamWriter f = null;
            try {
                // File.CreateText overwrites an existing file; any I/O error is swallowed and
                // leaves nothing written.
                f = File.CreateText(filename);
                f.Write(content);
                f.Close();
            } catch (Exception) {
            }
        }

        public static bool ListContainsString(ArrayList l, string str) {
            if (l == null) {
                return false;
            }
            // A null list, a null string or an empty string always gives false, even when the list
            // holds an empty entry.
            if (str == null) {
                return false;
            }
            if (str == "") {
                return false;
            }

            for (int i = 0; i < l.Count; i++) {
                string item = (string)l[i];
                // The comparison ignores case by upper-casing both sides, so "Inbox" matches
                // "INBOX". Each item must be a string, or the cast throws.
                if (item.ToUpper() == str.ToUpper()) return true;
            }
            return false;
        }

        public static string TrimText(string body, int len) {
            // The result keeps len - 1 characters and adds "...". For example, "abcdefgh" with len
            // 5 gives "abcd...".
            if (body.Length > len)
                return body.Substring(0, len - 1) + "...";
            else
                return body;
        }

        public static bool IsInTimeInterval(int p, int pstart, int pend) {
            // Equal bounds mean the interval covers everything. When start is greater than end,
            // the interval wraps around: start 22 and end 6 are swapped to 6..22 and the result is
            // negated, so 23 and 3 are inside. The bounds 6 and 22 themselves fall outside in that
            // wrapped case.
            if (pstart == pend) return true;

            bool inv = pstart > pend;
            int start = pstart;
            int end = pend;
            if (inv) { start = pend; end = pstart; }

            bool info = (p >= start && p <= end);
            if (inv) return !info;
            return info;
        }

        public static long MyStringToLong(string p) {
            // An empty string and unparseable text both give 0; a parse error is passed to
            // Logger.NoLog.
            if (p == "") return 0;

            try {
                return Int64.Parse(p);
            }
            catch (Exception e) {
                Logger.NoLog(e);
                return 0;
            }
        }

        public static String MyLongToMemSize(long size) {
            // Zero gives an empty string. The unit steps use 1024 and 1024000 as limits, for
            // example 2048 gives "2 KB" and 1536000 gives "1.5 MB"; negative sizes stay in the
            // Byte branch.
            if (size == 0) return "";
            if (size < 1024) {
                return size.ToString() + " Byte";
            }
            else if (size < 1024000) {
                double d = size / 1024.0;
                return d.ToString("0") + " KB";
            }
            else {
                double d = size / 1024000.0;
                return d.ToString("0.0") + " MB";
            }
        }

        public static string ConvertTimeSpan(TimeSpan ts) {
            // Days are rounded rather than truncated, for example 1.6 days gives "2 Days". A span
            // of 1 hour 5 minutes gives "1h 05min", 3 minutes 7 seconds gives "03min 07s", and 45
            // seconds reaches the last branch as "0h 00min 45s".
            if (ts.TotalDays >= 1) {
                return ts.TotalDays.ToString("0") + " Days";
            }
            else if (ts.TotalHours >= 1) {
                return ts.Hours.ToString("0") + "h " + ts.Minutes.ToString("00") + "min";
            }
            else if (ts.TotalMinutes >= 1) {
                return ts.Minutes.ToString("00") + "min " + ts.Seconds.ToString("00") + "s";
            }
            else {
                return ts.TotalHours.ToString("0") + "h " + ts.Minutes.ToString("00") + "min " + ts.Seconds.ToString("00") + "s";
            }
        }

        public static string GetContent(string s) {
            if (s == null) {
                return "";
            }
            return s;
        }

        internal static string GetContentInt(int s) {
            return s.ToString();
        }

        internal static int GetContentToInt(string p) {
            // Null gives 0 and text that does not parse as an Int16 gives -1. This includes
            // numbers outside -32768..32767, so "40000" gives -1.
            if (p == null) {
                return 0;
            }
            else {
                try {
                    return Int16.Parse(p);
                }
                catch (Exception) {
                    return -1;
                }
            }
        }

        internal static void VisitLink(string link, bool withUserInfo) {
            // With withUserInfo the version and user parameters are appended through
            // GetPersonalizedLink; otherwise the link is opened exactly as given.
            if (withUserInfo) {
                VisitLink(link);
            }
            else {
                try {
                    System.Diagnostics.Process.Start(link);
                }
                catch (Exception) {
                    Logger.LogToFile("VISIT 2" + link);
                }
            }
        }

        public static string GetPersonalizedLink(string link) {
            string retlink = "";
            try {
                // With the user value "No", a link "L" becomes "L?ver=" plus
                // ApplicationBase.VERSION plus "&usr=No". TrimURL replaces characters that would
                // break the query string.
                string lic = "No";
                retlink = link;
                retlink = retlink + "?ver=" + ApplicationBase.VERSION;
                retlink = retlink + "&usr=";
                retlink = retlink + TrimURL(lic);
            }
            catch (Exception) {
                Logger.LogToFile("getlink " + retlink);
            }

            return retlink;
        }

        public static void VisitLink(string link) {
            try {
                System.Diagnostics.Process.Start(GetPersonalizedLink(link));
            }
            catch (Exception) {

                Logger.LogToFile("VISIT " + link);
            }
        }

        /// <summary>
        /// Starts an external webpage page
        /// </summary>
        /// <param name="p"></param>
        public static void StartApplication(string p) {
            StartApplication(p, "");
        }

        internal static string GetWelcomeInfoURL(bool update) {
            return GetPersonalizedLink(MajorSettings.CONST_WelcomeURL);
        }

        internal static string GetWelcomeInfoURL() {
            return GetWelcomeInfoURL(false);
        }

        public static void StartApplication(string p, string args) {
            try {
                // An empty args string uses the single-argument Process.Start, so the target can
                // also be a document or URL opened by its associated program. Failures are only
                // logged.
                if (args == "") System.Diagnostics.Process.Start(p);
                else System.Diagnostics.Process.Start(p, args);
            }
            catch (Exception) {
                Logger.LogToFile("Unable to start" + p + " args:" + args);
            }
        }

        public static void ShowEULA() {
            // Opens the license file through its associated program, using the same logging-only
            // error handling as StartApplication.
            StartApplication(ApplicationBase.GetLicenseFileFullName());
        }

        internal static string ShortID(string ID) {
            // Removes every '0' character, not only leading ones, for example "10203" gives "123".
            return ID.Replace("0", "");
        }

        /// <summary>
        /// Parse a date time string from saved COM settings string. 
        /// If it is not parseble then returns DateTime.MinValue.
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DateTime GetContentDate(string dt) {
            // Null and unparseable text both give DateTime.MinValue. DateTime.Parse reads the text
            // using the current culture's date format.
            if (dt == null) {
                return DateTime.MinValue;
            }
            else {
                try {
                    return DateTime.Parse(dt);
                }
                catch (Exception) {
                    return DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Parse saved settings string to Integer.
        /// 0 is returned in case of errors
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        internal static int GetInt(string p) {
            try {
                // Convert.ToInt16 limits the result to the Int16 range; overflow and format errors
                // give 0.
                return Convert.ToInt16(p);
            }
            catch (Exception) {
                return 0;
            }
        }

        internal static string TrimURL(string lic) {
            // Ampersand, double quote, backslash, space and '@' each become '_', for example "a
            // b@c" gives "a_b_c".
            string retlink = lic.Replace("&", "_");
            retlink = retlink.Replace("\"", "_");
            retlink = retlink.Replace("\\", "_");
            retlink = retlink.Replace(" ", "_");
            retlink = retlink.Replace("@", "_");
            return retlink;
        }

        /// <summary>
        /// Remove all domain like address parts. and returns the remains.
        /// Can be used later to use this remains as text which will be indexed too, to optimize searchbility of email addresses.
        /// </summary>
        /// <param name="sb"></param>
        /// <returns></returns>
        internal static string ExtractDomains(StringBuilder sb) {
            // The caller's builder is copied first, because StringBuilder.Replace changes the
            // builder it is called on.
            StringBuilder ssb = new StringBuilder();

            ssb.Append(sb);

            ssb = ssb.Replace(System.Environment.NewLine, " ");
            ssb = ssb.Replace("\t", " ");
            ssb = ssb.Replace(",", " ");
            ssb = ssb.Replace("'", " ");
            ssb = ssb.Replace("/", " ");
            ssb = ssb.Replace("#", " ");
            ssb = ssb.Replace("*", " ");
            ssb = ssb.Replace("~", " ");
            ssb = ssb.Replace("\"", " ");
            ssb = ssb.Replace("!", " ");
            ssb = ssb.Replace("?", " ");
            ssb = ssb.Replace(":", " ");
            ssb = ssb.Replace(";", " ");
            ssb = ssb.Replace("<", " ");
            ssb = ssb.Replace(">", " ");
            ssb = ssb.Replace("[", " ");
            ssb = ssb.Replace("]", " ");
            ssb = ssb.Replace("(", " ");
            ssb = ssb.Replace(")", " ");
            ssb = ssb.Replace("+", " ");
            ssb = ssb.Replace("@", " ");

            string retval = ssb.ToString();
            return retval;
        }

        public static string ClearSearchItems(string searchItems) {
            StringBuilder ssb = new StringBuilder(searchItems);
            return ClearSearchItemsSB(ssb).ToString();
        }

        /// <summary>
        /// Uses the same separator set as ExtractDomains plus backslash, dot, underscore and
        /// hyphen, so "a.b_c-d" splits into four words. The input builder is copied and left
        /// unchanged.
        /// </summary>
        public static StringBuilder ClearSearchItemsSB(StringBuilder searchItems) {
            StringBuilder ssb = new StringBuilder();
            ssb.Append(searchItems);
            ssb = ssb.Replace(System.Environment.NewLine, " ");
            ssb = ssb.Replace("\t", " ");
            ssb = ssb.Replace("\\", " ");
            ssb = ssb.Replace(",", " ");
            ssb = ssb.Replace("'", " ");
            ssb = ssb.Replace("/", " ");
            ssb = ssb.Replace("#", " ");
            ssb = ssb.Replace("*", " ");
            ssb = ssb.Replace("~", " ");
            ssb = ssb.Replace("\"", " ");
            ssb = ssb.Replace("!", " ");
            ssb = ssb.Replace("?", " ");
            ssb = ssb.Replace(":", " ");
            ssb = ssb.Replace(";", " ");
            ssb = ssb.Replace("<", " ");
            ssb = ssb.Replace(">", " ");
            ssb = ssb.Replace("[", " ");
            ssb = ssb.Replace("]", " ");
            ssb = ssb.Replace("(", " ");
            ssb = ssb.Replace(")", " ");
            ssb = ssb.Replace("+", " ");
            ssb = ssb.Replace("@", " ");
            ssb = ssb.Replace(".", " ");
            ssb = ssb.Replace("_", " ");
            ssb = ssb.Replace("-", " ");
            return ssb;
        }

        public static string ClearFilename(string p) {
            string retval = p;
            char[] ch;

            try {
                // Each character the file system forbids in a name becomes a space. If anything
                // throws, a fresh temporary file path is returned instead; Path.GetTempFileName
                // also creates that empty file on disk.
                ch = Path.GetInvalidFileNameChars();
                for (int i = 0; i < ch.Length; i++) {
                    retval = retval.Replace(ch[i], ' ');
                }
                return retval;
            }
            catch (Exception) {
            }

            return Path.GetTempFileName();
        }

        internal static string GetValidString(string p) {
            string retval = p;
            // Invalid name characters become '_'. The extra ':' replacement is needed on platforms
            // whose invalid-name list does not include it, and surrounding whitespace is trimmed
            // last.
            for (int i = 0; i < System.IO.Path.GetInvalidFileNameChars().Length; i++) {
                retval = retval.Replace(System.IO.Path.GetInvalidFileNameChars()[i], '_');
            }
            retval = retval.Replace(':', '_');
            return retval.Trim();
        }

        internal static string GetOwnerAddresses(string p) {
            // Semicolons and CRLF line breaks become commas, then commas at either end are
            // trimmed. For example " a;b\r\nc, " gives "a,b,c".
            string retval = p.Trim();
            retval = retval.Replace(";", ",");
            retval = retval.Replace("\r\n", ",");
            retval = retval.Trim(new char[] { ','});
            return retval;
        }

        public static string GetDateString(DateTime dt) {
            System.TimeSpan ts = System.DateTime.Now - dt;
            string r = dt.ToShortDateString() + " " + dt.ToShortTimeString();
            // A time from the same day of the year and less than 23 hours away is shown as time
            // only. Years outside 1900..2500, such as DateTime.MinValue from GetContentDate, give
            // an empty string.
            if (Math.Abs(ts.TotalHours) < 23.0 && dt.DayOfYear == System.DateTime.Now.DayOfYear) r = dt.ToShortTimeString();
            if (dt.Year < 1900 || dt.Year > 2500) r = "";
            return r;
        }

        public static string Restrict(string p, int max) {
            // Text shorter than max is returned unchanged; otherwise max - 2 characters are kept
            // and "..." is added. For max 10, a 10-character text therefore becomes 8 characters
            // plus "...".
            if (p.Length < max) return p;
            return p.Substring(0, max - 2) + "...";
        }

        public static string TrimSpaces(string body) {
            string retval = body;
            // Each pass halves runs of doubled spaces, asterisks and hyphens, and the loop stops
            // as soon as a pass changes nothing. The cap of 40 passes is far more than any
            // realistic run needs.
            for (int i = 0; i < 40; i++) {
                int oldlength = retval.Length;

                retval = retval.Replace("  ", " ");
                retval = retval.Replace("**", "*");
                retval = retval.Replace("--", "-");

                if (retval.Length == oldlength) break;
            }
            return retval;
        }

        /// <summary>
        /// Check whether a particular network is on
        /// </summary>
        /// <param name="networkListCommaSeperated">Network names to check for</param>
        /// <returns>Network Interface name of the network</returns>
        internal static string IsBlackNetworkOn(string networkListCommaSeperated) {

            try {
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                NetworkInterface adapter;
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                for (int i = 0; i < adapters.Length; i++) {
                    adapter = adapters[i];
                    // The test checks whether the adapter name appears anywhere in the list text,
                    // ignoring case. The name of the first such adapter that is up is returned;
                    // otherwise, or on an error, the result is an empty string.
                    if (networkListCommaSeperated.ToLower().Contains(adapter.Name.ToLower())) {
                        Logger.Debug("bl contains: " + adapter.Name.ToLower());
                        if (adapter.OperationalStatus == OperationalStatus.Up) {
                            return adapter.Name;
                        }
                    }
                }
            } catch (Exception e) {
                Logger.Debug("network black", e);
            }
            return "";
        }

        internal static string GetNetworkOverview() {
            string a = "";

            try {
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                NetworkInterface adapter;
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                for (int i = 0; i < adapters.Length; i++) {
                    adapter = adapters[i];

                    // Each adapter gives one tab-indented line showing its name, physical address
                    // and operational status.
                    a += string.Format("\t{0} ({1}): {2}", adapter.Name, adapter.GetPhysicalAddress().ToString(), adapter.OperationalStatus.ToString());
                    a += "\r\n";
                }
            } catch (Exception e) {
                Logger.Debug("show network black", e);
            }
            return a;
        }

        internal static string GetNetworks() {
            string a = "";

            IPGlobalProperties properties;
            NetworkInterface adapter;
            NetworkInterface[] adapters;

            try {
                properties = IPGlobalProperties.GetIPGlobalProperties();
                adapters = NetworkInterface.GetAllNetworkInterfaces();

                for (int i = 0; i < adapters.Length; i++) {
                    adapter = adapters[i];

                    a += adapter.Name;
                    a += ", ";
                }

            } catch (Exception e) {
                Logger.Debug("show network black", e);
            }

            // Each name is followed by ", ", so the trailing space and comma are trimmed. For
            // example "eth0, wlan0, " becomes "eth0, wlan0".
            return a.Trim().Trim(new char[] { ',' });
        }
    }

    
}
