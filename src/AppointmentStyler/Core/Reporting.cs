/*
 * Builds a support report mail in Outlook. It creates a new mail item, attaches the log file when
 * present, fills the subject and body from an environment summary, and displays the mail instead
 * of sending it. COM objects obtained along the way are registered with COMSupport and released in
 * finally blocks, so a failure at any step still releases them. Errors are logged rather than
 * thrown.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Diagnostics;

namespace Melridor
{
    public class Reporting
    {
        internal static void SendReport(Outlook._Application application, string mailaddress)
        {
            object mailItem = null;

            try
            {
                mailItem = application.CreateItem(Outlook.OlItemType.olMailItem);

                COMSupport.AddCOMObjectToRelease(mailItem);
                
                // create unique data associated with report
                Random rnd = new Random();

                // Picks a random numeric name under the temp folder, retries while a file or
                // folder of that name exists, then creates the folder.
                String path = System.IO.Path.GetTempPath() + System.IO.Path.DirectorySeparatorChar + rnd.Next(Int32.MaxValue);

                while (Directory.Exists(path) || System.IO.File.Exists(path))
                {
                    path = System.IO.Path.GetTempPath() + System.IO.Path.DirectorySeparatorChar + rnd.Next(Int32.MaxValue);
                }

                Directory.CreateDirectory(path);
                

                // Prepare EMAIL message
                Outlook.MailItem item = (Outlook.MailItem) mailItem;
                item.To = mailaddress;
                
                Outlook.Attachments attachments = null;
                
                try
                {
                    attachments = item.Attachments;

                    COMSupport.AddCOMObjectToRelease(attachments);

                    String logfile = ApplicationBase.GetLogPath();

                    if (File.Exists(logfile))
                    {
                        // olByValue embeds a copy of the file. Position 1 and the empty display
                        // name are passed as the remaining arguments.
                        Outlook.Attachment attachment = attachments.Add(logfile,
                            Outlook.OlAttachmentType.olByValue, 1, "");

                        COMSupport.AddCOMObjectToRelease(attachment);

                        // Only adding the attachment matters, so its COM reference is released at
                        // once.
                        COMSupport.ReleaseCOM(attachment);

                        attachment = null;
                    }
                }
                catch (Exception ee)
                {
                    Logger.LogToFile("send report", ee);
                }
                finally
                {
                    COMSupport.ReleaseCOM(attachments);

                    attachments = null;
                }

                string appinfo = GetReportString(application);

                // Subject suffix is the year, the day of year without padding, and rnd.Next(99)
                // formatted as two digits, so 00 to 98.
                string reportnumber = "AppointmentStyler User Report " + DateTime.Now.Year.ToString()
                    + "-" + DateTime.Now.DayOfYear.ToString() + "-"
                        + rnd.Next(99).ToString("00");

                item.Subject = reportnumber;
                item.Body = string.Format(MajorSettings.CONST_ErrorReportBody, appinfo);

                // finally
                item.Display(false);
            }
            catch (Exception ee)
            {
                Logger.Debug(ee);
            }
            finally
            {
                COMSupport.ReleaseCOM(mailItem);

                mailItem = null;
            }
        }

        /// <summary>
        /// Any exception while collecting, for example when reading Outlook's Version over COM,
        /// makes this return "Not available!" instead of partial text.
        /// </summary>
        internal static string GetReportString(Outlook._Application application)
        {
            string info = "";

            try
            {
                string version = application.Version;

                long ws64 = Process.GetCurrentProcess().WorkingSet64;

                long vs64 = Process.GetCurrentProcess().VirtualMemorySize64;

                info = info + "Version: " + ApplicationBase.VERSION + " " +
                    "\r\nOS: " + Environment.OSVersion +
                    " \r\nCLR: " + Environment.Version +
                    " \r\nOffice: " + version +
                    " \r\nPhy. Size: " + ws64.ToString() +
                    " \r\nVirtual Size: " + vs64.ToString() +
                    " \r\nLast Versions: " + " \r\n" +
                    "Smart Update: " + " \r\n" +
                    "LC1: " + ApplicationBase.Const_ApplicationName + " \r\n";
                
            }
            catch (Exception)
            {
                return "Not available!";
            }

            return info;
        }
    }
}
