/*
 * Appends timestamped lines to one text file at LogPath, filtered by ApplicationBase's global log
 * level and BETA flag. Consecutive messages whose first 11 characters match are collapsed. Repeats
 * are counted, and they are reported with the last repeated text only when a message with a
 * different prefix arrives. Run state is kept in static fields.
 */
using System;
using System.IO;

namespace Melridor
{
	public class Logger
	{
        public static string LogPath = "";

        /// <summary>
		/// Log a text
		/// </summary>
		/// <param name="text"></param>
		public static void LogToFile(string text)
		{
			LogToFile(text, LogType.Mssge);
		}


        /// <summary>
        /// The current run of similar messages: its prefix, how many repeats followed the first
        /// one, and the latest repeated text.
        /// </summary>
        static string _LOGID = "";
        static int _LOGIDCC = 0;
        static string _LOGLastItem = "";

        /// <summary>
        /// Texts longer than 12 characters are cut to their first 11. A text of exactly 12 is kept
        /// whole. Example: "Load S FromFile bin:..." gives "Load S From".
        /// </summary>
        static string GetLogID(string text)
        {
            if (text.Length > 12)
                return text.Substring(0, 11);
            return text;
        }

		/// <summary>
		/// Log a exception including StackTrace
		/// </summary>
		/// <param name="text"></param>
		/// <param name="ee"></param>
		public static void LogToFile(string text, Exception ee)
		{
			LogToFile(text, ee, LogType.Error);
		}

		/// <summary>
		/// Flattens the exception onto one line: message, then inner exception's string form, stack
		/// trace and source, separated by spaces.
		/// </summary>
		static void LogToFile(string text, Exception ee, LogType t)
		{
            Logger.LogToFile(text + ":" + ee.Message
                      + " " + ee.InnerException + " " + ee.StackTrace + " " + ee.Source, t);
        }

		public static void Debug(string text, Exception ee)
		{
			LogToFile("DEBUG: " + text, ee, LogType.Debug);
		}

        public static void Debug(Exception ee)
        {
            LogToFile("DEBUG: ", ee, LogType.Debug);
        }

		public static void Debug(string text)
		{
			LogToFile("DEBUG: " + text, LogType.Debug);
		}

		static void LogToFile(string text, LogType t)
		{
            if (ApplicationBase.GlobalLogLevel == LogLevel.None)
                return;

            // Debug entries pass only at level Debug or when BETA is true.
            if ((ApplicationBase.GlobalLogLevel != LogLevel.Debug) && (t == LogType.Debug))
                if (ApplicationBase.BETA == false)
                    return;

            // ignore repeated messages
            string id = GetLogID(text);

            // Example: A1, A2, A3 share a prefix, then B arrives. A1 is written, and the counter
            // reaches 2 at A3. B then writes "LOOP 2", A3's text and B. A single repeat, with the
            // counter at 1, is dropped without trace.
            if (id == _LOGID)
            {
                _LOGIDCC++;
                _LOGLastItem = text;
            }
            else
            {
                if (_LOGIDCC > 1)
                {
					WriteLog("LOOP " + _LOGIDCC.ToString());
					WriteLog(_LOGLastItem);
				}
				
				// write new message
				WriteLog(text);

                _LOGID = id;
                _LOGIDCC = 0;
                _LOGLastItem = text;
            }
		}

		/// <summary>
		/// Opens, appends and closes on every call. Any write error is swallowed so logging never
		/// throws. Only \r\n pairs are turned into spaces, which keeps those entries on one line.
		/// </summary>
		static void WriteLog(string text)
		{
			StreamWriter sw = null;
			try
			{
				sw = File.AppendText(LogPath);
				DateTime d = DateTime.Now;
                sw.WriteLine(d.ToShortDateString() + " " + d.ToLongTimeString() + " " + ApplicationBase.VERSION +
							 " " + text.Replace("\r\n"," "));
				sw.Close();
			}
			catch (Exception)
			{
			}
		}

		public static void NoLog(string s)
		{
		}

		public static void NoLog(Exception ee)
		{
		}

	}
}
