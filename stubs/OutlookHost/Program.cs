// Example host: plays Outlook's part for the AppointmentStyler add-in and no more. It creates the Outlook
// stand-in whose current user is the first argument, loads the real AddinModule through the Add-in Express
// stand-in, runs one command a line from standard input and prints every mail sent or displayed.
using System;
using System.Globalization;
using System.Linq;
using AddinExpress.MSO;
using Microsoft.Win32;
using UniversalAppointmentsAddin;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    static class Program
    {
        const string Usage = "usage: meeting|subject|location|yyyy-MM-dd HH:mm|minutes|Name <address>;...|body[|companies|allday|response]" +
            " or task|subject|start yyyy-MM-dd|due yyyy-MM-dd|Name <address>;...|body[|companies|role|importance]" +
            " or click|<button caption> or register or unregister";

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: OutlookHost.exe <your address>, then one command a line; " + Usage);
                return 2;
            }

            Outlook._Application outlook = new Outlook._Application(args[0]);
            AddinModule module = new AddinModule();
            module.OnConnection(outlook);
            Console.WriteLine("Outlook stand-in running for " + args[0] + "; add-in " + module.AddinName + " loaded.");
            System.Windows.Forms.Application.DoEvents();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                int sent = outlook.Sent.Count;
                int displayed = outlook.Displayed.Count;
                try
                {
                    if (!Run(line.Split('|'), outlook, module))
                        Console.WriteLine(Usage);
                }
                catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
                {
                    Console.WriteLine(ex.Message + " " + Usage);
                }
                foreach (object item in outlook.Sent.Skip(sent))
                    Print("sent", item);
                foreach (Outlook._MailItem mail in outlook.Displayed.Skip(displayed))
                    Print("displayed", mail);
                System.Windows.Forms.Application.DoEvents();
            }
            return 0;
        }

        static bool Run(string[] f, Outlook._Application outlook, AddinModule module)
        {
            switch (f[0])
            {
                case "meeting":
                    Outlook.AppointmentItem appointment = new Outlook.AppointmentItem(outlook);
                    appointment.Subject = f[1];
                    appointment.Location = f[2];
                    appointment.Start = DateTime.ParseExact(f[3], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                    appointment.Duration = int.Parse(f[4]);
                    appointment.Body = f[6];
                    appointment.AllDayEvent = f.Length > 8 && bool.Parse(f[8]);
                    appointment.ResponseRequested = f.Length <= 9 || bool.Parse(f[9]);
                    Outlook._MeetingItem meeting = new Outlook._MeetingItem(outlook, appointment);
                    AddRecipients(meeting.Recipients, f[5]);
                    meeting.Companies = f.Length > 7 ? f[7] : "";
                    meeting.Send();
                    return true;
                case "task":
                    Outlook.TaskItem task = new Outlook.TaskItem(outlook);
                    task.Subject = f[1];
                    task.StartDate = DateTime.ParseExact(f[2], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    task.DueDate = DateTime.ParseExact(f[3], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    AddRecipients(task.Recipients, f[4]);
                    task.Body = f[5];
                    task.Role = f.Length > 7 ? f[7] : "";
                    if (f.Length > 8)
                        task.Importance = f[8];
                    Outlook._TaskRequestItem request = new Outlook._TaskRequestItem(outlook, task);
                    request.Companies = f.Length > 6 ? f[6] : "";
                    request.Send();
                    return true;
                case "click":
                    ADXCommandBarButton button = module.GetContainer().Components.OfType<ADXCommandBarButton>()
                        .FirstOrDefault(b => b.Caption == f[1]);
                    if (button == null)
                        return false;
                    button.PerformClick();
                    return true;
                case "register":
                    AddinModule.AddinRegister(typeof(AddinModule));
                    PrintRegistration();
                    return true;
                case "unregister":
                    AddinModule.AddinUnregister(typeof(AddinModule));
                    PrintRegistration();
                    return true;
            }
            return false;
        }

        static void AddRecipients(Outlook.Recipients recipients, string list)
        {
            foreach (string recipient in list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                recipients.Add(recipient);
        }

        static void PrintRegistration()
        {
            string path = @"Software\Microsoft\Office\Outlook\Addins\UniversalAppointmentsAddin.AddinModule";
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                Console.WriteLine(key == null
                    ? @"HKEY_CURRENT_USER\" + path + ": not present"
                    : @"HKEY_CURRENT_USER\" + path + ": FriendlyName=" + key.GetValue("FriendlyName") + " LoadBehavior=" + key.GetValue("LoadBehavior"));
            }
        }

        static void Print(string what, object item)
        {
            Outlook._MailItem mail = item as Outlook._MailItem;
            if (mail == null)
            {
                Console.WriteLine("=== " + what + ": " + item.GetType().Name.TrimStart('_') + " \"" + ((Outlook.OutlookItem)item).Subject + "\"");
                return;
            }
            Console.WriteLine("=== mail " + what);
            Console.WriteLine("To: " + mail.To);
            Console.WriteLine("BCC: " + mail.BCC);
            Console.WriteLine("Subject: " + mail.Subject);
            Console.WriteLine(mail.HTMLBody != "" ? mail.HTMLBody : mail.Body);
            for (int i = 1; i <= mail.Attachments.Count; i++)
                Console.WriteLine("Attachment: " + mail.Attachments.Item(i).FileName + " (" + mail.Attachments.Item(i).Content.Length + " bytes)");
            Console.WriteLine("===");
        }
    }
}
