using System;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using Melridor;
using UniversalAppointmentsAddin;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UniversalAppointmentsAddin.Tests
{
    /// <summary>
    /// Each test runs on a new data folder whose settings.bin holds the default settings with "ask" off
    /// (a modal dialog would block the run); Start() loads the add-in as Outlook does.
    /// </summary>
    public class AddinTests : IDisposable
    {
        readonly string _DataHome = Path.Combine(Path.GetTempPath(), "as-test-" + Guid.NewGuid().ToString("N"));
        readonly Outlook._Application _Outlook = new Outlook._Application("me@example.org");
        AddinModule _Module;

        public AddinTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _DataHome);
            ApplicationBase.ApplicationStartupPath = AppDomain.CurrentDomain.BaseDirectory;
            ApplicationBase.ProfileAddresses = "own@example.org";
            ApplicationBase.CreateTemplatesTargetDirectory();
            ApplicationBase.Settings = ApplicationBase.SetDefault();
            ApplicationBase.Settings.ConfirmAppointment = false;
            ApplicationBase.Settings.ConfirmTask = false;
        }

        public void Dispose()
        {
            _Module?.Dispose();
            Directory.Delete(_DataHome, true);
        }

        void Start()
        {
            ApplicationBase.SaveSettings();
            ApplicationBase.Settings = null;
            _Module = new AddinModule();
            _Module.OnConnection(_Outlook);
        }

        void Click(string caption)
        {
            _Module.GetContainer().Components.OfType<ADXCommandBarButton>().Single(b => b.Caption == caption).PerformClick();
        }

        Outlook._MeetingItem SendMeeting(bool allDay)
        {
            Outlook.AppointmentItem appointment = new Outlook.AppointmentItem(_Outlook);
            appointment.Subject = "Budget review";
            appointment.Location = "Room 4";
            appointment.Start = new DateTime(2026, 12, 14, 9, 30, 0);
            appointment.Duration = 90;
            appointment.Body = "Bring the numbers.";
            appointment.AllDayEvent = allDay;
            Outlook._MeetingItem meeting = new Outlook._MeetingItem(_Outlook, appointment);
            meeting.Recipients.Add("Anna Berg <anna@example.com>");
            meeting.Recipients.Add("Tom Lee <tom@example.net>");
            meeting.Companies = "ACME";
            meeting.Send();
            return meeting;
        }

        Outlook._TaskRequestItem SendTask()
        {
            Outlook.TaskItem task = new Outlook.TaskItem(_Outlook);
            task.Subject = "Prepare slides";
            task.StartDate = new DateTime(2026, 12, 11);
            task.DueDate = new DateTime(2026, 12, 18);
            task.Body = "Ten slides.";
            task.Role = "Owner";
            task.Importance = "High";
            task.Recipients.Add("Carl <carl@example.com>");
            Outlook._TaskRequestItem request = new Outlook._TaskRequestItem(_Outlook, task);
            request.Companies = "Initech";
            request.Send();
            return request;
        }

        Outlook._MailItem SentMail()
        {
            return _Outlook.Sent.OfType<Outlook._MailItem>().Single();
        }

        [Fact]
        public void SavedSettingsLoadBackWithTemplatesAndFlags()
        {
            ApplicationBase.Settings.AsBCC = false;
            ApplicationBase.Settings.OnTask = false;
            ApplicationBase.SaveSettings();

            MajorSettings loaded = MajorSettings.LoadFromFile(ApplicationBase.GetApplicationDataPath() + "\\" + ApplicationBase.SettingsFileName);

            Assert.False(loaded.AsBCC);
            Assert.False(loaded.OnTask);
            Assert.True(loaded.OnAppointment);
            Assert.False(loaded.ConfirmAppointment);
            Assert.Equal("own@example.org", loaded.OwnAddress);
            Assert.Equal("AppointmentInternational.html", loaded.GetStandardTemplateAppointment().Name);
            Assert.Equal("Appointment: ", loaded.GetStandardTemplateAppointment().Subject);
            Assert.Equal("Task: ", loaded.GetStandardTemplateTask().Subject);
            Assert.Equal(2, loaded.Templates.Count);
        }

        [Fact]
        public void LaterStartUsesSavedSettingsAndStaysFree()
        {
            ApplicationBase.Settings.OwnAddress = "saved@example.org";
            ApplicationBase.Settings.AsBCC = false;

            Start();

            Assert.Equal("me@example.org", ApplicationBase.ProfileAddresses);
            Assert.Equal("saved@example.org", ApplicationBase.Settings.OwnAddress);
            Assert.False(ApplicationBase.Settings.AsBCC);
            Assert.Equal(2, ApplicationBase.Settings.Templates.Count);
            Assert.False(LicensePublicService.HasFullPermissions());
        }

        [Fact]
        public void MeetingRequestSendsStyledMailToOwnAddressWithRecipientsInBcc()
        {
            Start();
            Outlook._MeetingItem meeting = SendMeeting(false);

            Outlook._MailItem mail = SentMail();
            Assert.Same(meeting, _Outlook.Sent.Last());
            Assert.Equal("own@example.org", mail.To);
            Assert.Equal("anna@example.com;tom@example.net;", mail.BCC);
            Assert.Equal("Appointment: Budget review", mail.Subject);
            DateTime start = new DateTime(2026, 12, 14, 9, 30, 0);
            foreach (string filled in new[] { start.ToLongDateString() + " " + start.ToShortTimeString(),
                start.AddMinutes(90).ToShortTimeString(), "90min", "Room 4", "Anna Berg, Tom Lee, ", "ACME", "Bring the numbers.", "True" })
                Assert.Contains(filled, mail.HTMLBody);
            Assert.DoesNotContain("%", mail.HTMLBody);
            Assert.EndsWith(MajorSettings.Const_Footer, mail.HTMLBody);

            Outlook._MeetingItem withoutAppointment = new Outlook._MeetingItem(_Outlook, null);
            withoutAppointment.Recipients.Add("Anna Berg <anna@example.com>");
            withoutAppointment.Send();

            Assert.Same(withoutAppointment, _Outlook.Sent.Last());
            Assert.Same(mail, SentMail());
        }

        [Fact]
        public void TaskRequestSendsStyledMail()
        {
            Start();
            Outlook._TaskRequestItem request = SendTask();

            Outlook._MailItem mail = SentMail();
            Assert.Same(request, _Outlook.Sent.Last());
            Assert.Equal("own@example.org", mail.To);
            Assert.Equal("carl@example.com;", mail.BCC);
            Assert.Equal("Task: Prepare slides", mail.Subject);
            foreach (string filled in new[] { new DateTime(2026, 12, 11).ToLongDateString(), new DateTime(2026, 12, 18).ToLongDateString(),
                "High", "Carl, ", "Owner", "Initech", "Ten slides." })
                Assert.Contains(filled, mail.HTMLBody);
            Assert.DoesNotContain("%", mail.HTMLBody);
            Assert.EndsWith(MajorSettings.Const_Footer, mail.HTMLBody);
        }

        [Fact]
        public void WithoutAsBccTheMailGoesToTheRecipients()
        {
            ApplicationBase.Settings.AsBCC = false;
            Start();
            SendMeeting(false);

            Assert.Equal("anna@example.com;tom@example.net;", SentMail().To);
            Assert.Equal("", SentMail().BCC);
        }

        [Fact]
        public void WithOnAppointmentAndOnTaskOffNoMailIsAdded()
        {
            ApplicationBase.Settings.OnAppointment = false;
            ApplicationBase.Settings.OnTask = false;
            Start();
            SendMeeting(false);
            SendTask();

            Assert.Equal(2, _Outlook.Sent.Count);
            Assert.Empty(_Outlook.Sent.OfType<Outlook._MailItem>());
        }

        [Fact]
        public void AllDayMeetingLastsTwentyFourHours()
        {
            Start();
            SendMeeting(true);

            Assert.Contains("<td>24h</td>", SentMail().HTMLBody);
        }

        [Fact]
        public void SendReportShowsMailToSupportWithReportAndLog()
        {
            Start();
            Logger.LogToFile("before the report " + Guid.NewGuid());
            Click("Send Report");

            Outlook._MailItem mail = _Outlook.Displayed.Single();
            Assert.Equal(MajorSettings.SUPPORT_ADDRESS, mail.To);
            Assert.StartsWith("AppointmentStyler User Report " + DateTime.Now.Year + "-" + DateTime.Now.DayOfYear + "-", mail.Subject);
            Assert.Contains("Version: 1.2.1.206", mail.Body);
            Assert.Contains("Office: " + _Outlook.Version, mail.Body);
            Assert.Equal("log.txt", mail.Attachments.Item(1).FileName);
            Assert.Empty(_Outlook.Sent);
        }

        [Fact]
        public void OnlineHelpVisitsTheHelpPage()
        {
            Start();
            Click("Online Help");

            Assert.Contains("VISIT " + MajorSettings.CONST_HELP_ONLINE, File.ReadAllText(ApplicationBase.GetLogPath()));
        }

        [Fact]
        public void RemovingAStandardTemplateKeepsOneStandardEach()
        {
            MajorSettings settings = ApplicationBase.Settings;
            TemplateItem task = settings.GetStandardTemplateTask();
            settings.Templates.Add(new TemplateItem("/tmp/Extra.html", "Extra: ", false, false));

            settings.RemoveTemplate(settings.GetStandardTemplateAppointment());

            Assert.Same(task, settings.GetStandardTemplateTask());
            Assert.Same(task, settings.GetStandardTemplateAppointment());

            settings.RemoveTemplate(task);

            Assert.Equal("Extra.html", settings.GetStandardTemplateAppointment().Name);
            Assert.Equal("Extra.html", settings.GetStandardTemplateTask().Name);
        }

        [Fact]
        public void CopyIsDeep()
        {
            MajorSettings original = ApplicationBase.Settings;
            MajorSettings copy = original.Copy();

            copy.GetStandardTemplateAppointment().Subject = "Changed: ";
            copy.RemoveTemplate(copy.GetStandardTemplateTask());

            Assert.Equal("Appointment: ", original.GetStandardTemplateAppointment().Subject);
            Assert.Equal(2, original.Templates.Count);
            Assert.Equal("Task: ", original.GetStandardTemplateTask().Subject);
        }
    }
}
