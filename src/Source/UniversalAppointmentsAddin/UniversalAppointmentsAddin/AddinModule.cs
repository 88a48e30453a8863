/*
 * Runs inside Outlook as an Add-in Express COM add-in that adds a temporary popup menu to the
 * explorer and reacts to outgoing items. On AddinInitialize it passes the add-in base directory
 * and the current user's address to ApplicationBase.InitCommon, and from then on the shared
 * ApplicationBase.Settings drives all later behaviour. When Outlook sends a meeting item or task
 * request and the matching setting is on, it picks an HTML template (the standard one, or one
 * chosen in the Confirmation dialog). It fills the template's %token% placeholders from the
 * associated appointment or task and the recipient list, then sends a separate mail to the same
 * recipients. COM objects taken along the way are registered with COMSupport and released in
 * finally blocks, while the menu buttons open links, the options dialog, licensing actions and the
 * report sender.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace UniversalAppointmentsAddin 
{
	/// <summary>
	/// Represents an add-in module for Outlook (a COM add-in).
	/// </summary>
	[System.Runtime.InteropServices.GuidAttribute("E3BCFDB5-28AC-490C-B925-486B4194B5DF")]
	[System.Runtime.InteropServices.ProgIdAttribute("UniversalAppointmentsAddin.AddinModule")]
	public class AddinModule : AddinExpress.MSO.ADXAddinModule
	{
		#region Control Information

		/// <summary>
		/// Owner of every designer component; each one is constructed with it in
		/// InitializeComponent, and GetContainer recreates it on demand if it is still null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Source of Outlook application events; only ItemSend is wired, to
		/// adxOutlookEvents_ItemSend.
		/// </summary>
		private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
		/// <summary>
		/// Explorer command bar shown for every listed Outlook item type; it is Temporary and not
		/// customizable, so Office does not keep it after the host closes and users cannot edit it.
		/// </summary>
		private AddinExpress.MSO.ADXOlExplorerCommandBar appointmentStyler;
		/// <summary>
		/// The single popup on that bar; its buttons appear in the order they are added: Options,
		/// Help, Support, Updates, Send Report, Buy, About.
		/// </summary>
		private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup1;
		private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButtonOptions;
		private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButtonBuy;
		private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButtonSupport;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButtonAbout;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButtonHelp;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButtonSendReport;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButtonUpdates;

		public AddinModule()
		{
			// Enables visual styles before any component is built, so the WinForms dialogs and
			// message boxes this module shows later use the themed look.
			System.Windows.Forms.Application.EnableVisualStyles();
			// Builds the event source, the explorer bar and the popup, with separators before
			// Help, Buy and About. It wires ItemSend, each button Click, AddinInitialize and
			// AddinStartupComplete, names the add-in, limits it to Outlook and registers it for
			// all users.
			InitializeComponent();
		}
		// The following procedure is required by Add-in Express for Office

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
			this.appointmentStyler = new AddinExpress.MSO.ADXOlExplorerCommandBar(this.components);
			this.adxCommandBarPopup1 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCommandBarButtonOptions = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarButtonHelp = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarButtonSupport = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarButtonUpdates = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarButtonSendReport = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarButtonBuy = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarButtonAbout = new AddinExpress.MSO.ADXCommandBarButton(this.components);
			// 
			// adxOutlookEvents
			// 
			this.adxOutlookEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.adxOutlookEvents_ItemSend);
			// 
			// appointmentStyler
			// 
			this.appointmentStyler.CommandBarName = "Melridor AppointmentStyler";
			this.appointmentStyler.CommandBarTag = "734403c9-884d-4fea-855b-3ece1f7c1daf";
            this.appointmentStyler.Controls.Add(this.adxCommandBarPopup1);
			this.appointmentStyler.ItemTypes = AddinExpress.MSO.ADXOlExplorerItemTypes.olMailItem | AddinExpress.MSO.ADXOlExplorerItemTypes.olAppointmentItem | AddinExpress.MSO.ADXOlExplorerItemTypes.olContactItem | AddinExpress.MSO.ADXOlExplorerItemTypes.olTaskItem | AddinExpress.MSO.ADXOlExplorerItemTypes.olJournalItem | AddinExpress.MSO.ADXOlExplorerItemTypes.olNoteItem | AddinExpress.MSO.ADXOlExplorerItemTypes.olPostItem | AddinExpress.MSO.ADXOlExplorerItemTypes.olDistributionListItem;
			this.appointmentStyler.Protection = AddinExpress.MSO.ADXMsoBarProtection.msoBarNoCustomize;
			this.appointmentStyler.Temporary = true;
			this.appointmentStyler.UpdateCounter = 9;
			// 
			// adxCommandBarPopup1
			// 
			this.adxCommandBarPopup1.Caption = "AppointmentStyler";
            this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButtonOptions);
            this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButtonHelp);
            this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButtonSupport);
            this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButtonUpdates);
            this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButtonSendReport);
            this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButtonBuy);
            this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButtonAbout);
			this.adxCommandBarPopup1.ControlTag = "861ff79e-e39e-4dd2-a422-ec4716c10cfb";
			this.adxCommandBarPopup1.Temporary = true;
			this.adxCommandBarPopup1.UpdateCounter = 2;
			// 
			// adxCommandBarButtonOptions
			// 
			this.adxCommandBarButtonOptions.Caption = "Options...";
			this.adxCommandBarButtonOptions.ControlTag = "7d6c2a46-0c5f-4ff7-9da1-bff5c3871f75";
			this.adxCommandBarButtonOptions.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.adxCommandBarButtonOptions.Temporary = true;
			this.adxCommandBarButtonOptions.UpdateCounter = 7;
			this.adxCommandBarButtonOptions.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButtonOptions_Click);
			// 
			// adxCommandBarButtonHelp
			// 
			this.adxCommandBarButtonHelp.BeginGroup = true;
			this.adxCommandBarButtonHelp.Caption = "Online Help";
			this.adxCommandBarButtonHelp.ControlTag = "adf35e1d-d2cb-4b83-8f73-6d1d6cbaa003";
			this.adxCommandBarButtonHelp.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.adxCommandBarButtonHelp.Temporary = true;
			this.adxCommandBarButtonHelp.UpdateCounter = 5;
			this.adxCommandBarButtonHelp.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButtonHelp_Click);
            // 
            // adxCommandBarButtonSupport
            // 
            this.adxCommandBarButtonSupport.Caption = "Online Support";
            this.adxCommandBarButtonSupport.ControlTag = "540e4b2c-6736-48ce-bd4d-32b4935416aa";
            this.adxCommandBarButtonSupport.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCommandBarButtonSupport.Temporary = true;
            this.adxCommandBarButtonSupport.UpdateCounter = 7;
            this.adxCommandBarButtonSupport.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButtonSupport_Click);
            // 
            // adxCommandBarButtonUpdates
            // 
            this.adxCommandBarButtonUpdates.Caption = "Check for Updates";
            this.adxCommandBarButtonUpdates.ControlTag = "68d1a373-a737-445d-a85e-0b5a7b28f596";
            this.adxCommandBarButtonUpdates.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCommandBarButtonUpdates.Temporary = true;
            this.adxCommandBarButtonUpdates.UpdateCounter = 5;
            this.adxCommandBarButtonUpdates.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButtonUpdates_Click);
            // 
            // adxCommandBarButtonSendReport
            // 
            this.adxCommandBarButtonSendReport.Caption = "Send Report";
            this.adxCommandBarButtonSendReport.ControlTag = "5afec5fe-960c-42a6-aee3-bf20dd25103f";
            this.adxCommandBarButtonSendReport.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCommandBarButtonSendReport.Temporary = true;
            this.adxCommandBarButtonSendReport.UpdateCounter = 5;
            this.adxCommandBarButtonSendReport.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButtonSendReport_Click);
			// 
			// adxCommandBarButtonBuy
			// 
			this.adxCommandBarButtonBuy.BeginGroup = true;
			this.adxCommandBarButtonBuy.Caption = "Buy and Register";
			this.adxCommandBarButtonBuy.ControlTag = "1b58c883-c1c5-4e57-b0b1-5886ddb12324";
			this.adxCommandBarButtonBuy.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.adxCommandBarButtonBuy.Temporary = true;
			this.adxCommandBarButtonBuy.UpdateCounter = 8;
			this.adxCommandBarButtonBuy.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButtonBuy_Click);
			// 
			// adxCommandBarButtonAbout
			// 
			this.adxCommandBarButtonAbout.BeginGroup = true;
			this.adxCommandBarButtonAbout.Caption = "About";
			this.adxCommandBarButtonAbout.ControlTag = "55b7213d-8fce-4dbe-b7ed-42bbd040ae0d";
			this.adxCommandBarButtonAbout.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.adxCommandBarButtonAbout.Temporary = true;
			this.adxCommandBarButtonAbout.UpdateCounter = 7;
			this.adxCommandBarButtonAbout.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButtonAbout_Click);
			// 
			// AddinModule
			// 
			this.AddinName = "AppointmentStyler";
			this.RegisterForAllUsers = true;
			this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
			this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
			this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);

		}

        /// <summary>
		/// Required to support Add-in Express designer integration
		/// </summary>
		public override System.ComponentModel.IContainer GetContainer() 
		{
			// Lazily recreates the container when it is null, so the designer always receives a
			// usable instance.
			if (components == null)
				components = new System.ComponentModel.Container();
			return components;
		}

        /// <summary>
		/// Required by Add-in Express - do not modify
		/// the following methods!
		/// </summary>
		[System.Runtime.InteropServices.ComRegisterFunction()]
		public static void AddinRegister(System.Type t)
		{
			// The ComRegisterFunction attribute makes COM registration of the assembly call this,
			// letting Add-in Express write the add-in's registration for type t.
			AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
		}

		/// <summary>
		/// Required by Add-in Express - do not modify
		/// the following methods!
		/// </summary>
		[System.Runtime.InteropServices.ComUnregisterFunction()]
		public static void AddinUnregister(System.Type t)
		{
			// Called on COM unregistration, mirroring AddinRegister, to remove what ADXRegister
			// wrote.
			AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
		}

		public override void UninstallControls()
		{
			base.UninstallControls();
        }

		#endregion
		


        /// <summary>
        /// Gets the current Outlook instance.
        /// </summary>
        /// <value>The outlook app.</value>
        public Outlook._Application OutlookApp { get { return HostApplication as Outlook._Application; } }

        /// <summary>
        /// Handles the AddinStartupComplete event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AddinModule_AddinStartupComplete(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Initializes the application with the current user's address.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AddinModule_AddinInitialize(object sender, System.EventArgs e)
        {
            // Errors here are only logged, so Outlook keeps loading the add-in; because Settings
            // might then be unset, ItemSend checks it for null before use.
            try
            {
                Log("init...");

                // The address handed over is an empty string when the Outlook lookup fails,
                // because GetCurrentUserAddress swallows that error.
                Melridor.ApplicationBase.InitCommon(this.ADXAppDomain.BaseDirectory, GetCurrentUserAddress());
                UpdateMenu();
            }
            catch (System.Exception ex)
            {
                Log("MAPIStoreAccessor error " + ex.Message);
            }
        }

        /// <summary>
        /// Event item gets fired when 'Send' button or any other action sendind mails is done.
        /// </summary>
        private void adxOutlookEvents_ItemSend(object sender, AddinExpress.MSO.ADXOlItemSendEventArgs e)
        {
            // e.Cancel is never set, so the original item is not cancelled here; this handler only
            // adds a follow-up mail.
            try
            {
                // Guards against settings that were never loaded: the user is told, and no extra
                // mail goes out.
                if (Melridor.ApplicationBase.Settings == null)
                {
                    System.Windows.Forms.MessageBox.Show("Error occured: No settings!", "AppointmentStyler");
                    return;
                }
                // The meeting and task checks are independent: each needs its own setting switched
                // on and an item of the matching interface, and any other item, such as a plain
                // mail, passes through untouched.
                if (Melridor.ApplicationBase.Settings.OnAppointment)  // for Appointments & calendar events
                {
                    if (e.Item is Outlook._MeetingItem)
                    {
                        SendUniversalMeeting(e.Item as Outlook._MeetingItem);
                    }
                }

                if (Melridor.ApplicationBase.Settings.OnTask) // setting for tasks
                {
                    if (e.Item is Outlook._TaskRequestItem)
                    {
                        SendUniversalTasks(e.Item as Outlook._TaskRequestItem);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Melridor.Logger.LogToFile("ItemSend", ex);
                // Failures inside the handler are logged and shown to the user, but they do not
                // stop Outlook from sending the original item.
                System.Windows.Forms.MessageBox.Show("Error occured: " + ex.Message, "AppointmentStyler");
            }
        }

		/// <summary>
        /// Sends the universal tasks.
        /// </summary>
        /// <param name="m">The m.</param>
        private void SendUniversalTasks(Outlook._TaskRequestItem m)
        {
            // Template choice and the optional dialog happen before any COM object is taken, so
            // their early returns need no cleanup.
            Melridor.TemplateItem t;
            t = Melridor.ApplicationBase.Settings.GetStandardTemplateTask();
            // A null standard task template aborts with a localized message, and no mail is built.
            if (t == null) // no template found
            {
                System.Windows.Forms.MessageBox.Show(Melridor.LanguageService.GetResourceString("ErrorNoSTDTask"), "AppointmentStyler");
                return;
            }
            if (Melridor.ApplicationBase.Settings.ConfirmTask) // if template selection needed
            {
                // The dialog is built with false here and with true in the meeting path. Any
                // result other than OK sends nothing; on OK the chosen template replaces the
                // standard one, and AskAgain is saved as ConfirmTask, so when it is false later
                // task requests skip the dialog.
                Confirmation conf = new Confirmation(false);
                if (conf.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                t = conf.SelectedTemplate;
                Melridor.ApplicationBase.Settings.ConfirmTask = conf.AskAgain;
                Melridor.ApplicationBase.SaveSettings();
            }

            // Declared outside the try so the finally block can release whichever of them was
            // obtained, in reverse order of acquisition.
            Outlook._TaskItem ti = null;
            Outlook.Recipients repsCOM = null;

            try
            {
                // Gets the task behind the request without adding it to the user's task list; its
                // recipients become the addressees of the follow-up mail.
                ti = m.GetAssociatedTask(false);
                Melridor.COMSupport.AddCOMObjectToRelease(ti);
                repsCOM = ti.Recipients;
                Melridor.COMSupport.AddCOMObjectToRelease(repsCOM);

                string fulladdr = "";
                string html;
                string persons = "";
                // ReadHtml returns an empty string on failure, and replacing tokens in an empty
                // string still yields an empty string, so the check below then skips sending.
                html = ReadHtml(t.Filename);
                GetReps(repsCOM, ref fulladdr, ref persons);
                html = ParseTextTask(html, m, persons);
                if (html != "")
                {
                    // The template subject is put in front of the item subject with no separator,
                    // e.g. "Info: " and "Review" give "Info: Review".
                    SendMail(fulladdr, m.Subject, t.Subject, html);
                }
            }
            catch (System.Exception ex)
            {
                Melridor.Logger.LogToFile("SendUniversalTasks", ex);
            }
            finally
            {
                Melridor.COMSupport.ReleaseCOM(repsCOM);
                Melridor.COMSupport.ReleaseCOM(ti);
            }
        }

        /// <summary>
        /// Sends the mail.
        /// </summary>
        /// <param name="sfull">The sfull.</param>
        /// <param name="mSubject">The m subject.</param>
        /// <param name="tiSubject">The ti subject.</param>
        /// <param name="bodytemplate">The bodytemplate.</param>
        private void SendMail(string sfull, string mSubject, string tiSubject, string bodytemplate)
        {
            // Declared outside the try so the catch can release an item that was created but
            // failed later.
            Outlook._MailItem mail = null;
            try
            {
                mail = (Outlook._MailItem)OutlookApp.CreateItem(Outlook.OlItemType.olMailItem);
                // With AsBCC the mail goes To the user's own address and every recipient goes into
                // BCC, so recipients do not see each other. Otherwise the semicolon list from
                // GetReps, e.g. "a@x;b@y;", is used as the To line unchanged.
                if (Melridor.ApplicationBase.Settings.AsBCC)
                {
                    mail.To = Melridor.ApplicationBase.Settings.OwnAddress;
                    mail.BCC = sfull;
                }
                else
                {
                    mail.To = sfull;
                }
                mail.Subject = tiSubject + mSubject;
                mail.HTMLBody = bodytemplate;
                // Without full license permissions, a fixed footer is appended after the finished
                // HTML body.
                if (!Melridor.LicensePublicService.HasFullPermissions())
                {
                    mail.HTMLBody = mail.HTMLBody + Melridor.MajorSettings.Const_Footer;
                }
                mail.Send();
            }
            catch (System.Exception ex)
            {
                // A failure to create or send the mail is only logged; the caller is not informed.
                Melridor.Logger.LogToFile("send ", ex);
                Melridor.COMSupport.ReleaseCOM(mail);
                mail = null;
            }
        }

        /// <summary>
        /// Sends the universal meeting.
        /// </summary>
        /// <param name="m">The m.</param>
        private void SendUniversalMeeting(Outlook._MeetingItem m)
        {
            // The outer try covers the template lookup and the dialog; the inner try covers the
            // COM work, whose errors are logged under a separate tag.
            try
            {
                Melridor.TemplateItem t;
                t = Melridor.ApplicationBase.Settings.GetStandardTemplateAppointment();
                if (t == null)
                {
                    System.Windows.Forms.MessageBox.Show(Melridor.LanguageService.GetResourceString("NoStdAppointment"), "AppointmentStyler"); // sorry no functionality
                    return;
                }
                if (Melridor.ApplicationBase.Settings.ConfirmAppointment)
                {
                    // Same confirmation flow as for tasks, built with true; AskAgain is stored as
                    // ConfirmAppointment and saved immediately.
                    Confirmation conf = new Confirmation(true);

                    if (conf.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    t = conf.SelectedTemplate;
                    Melridor.ApplicationBase.Settings.ConfirmAppointment = conf.AskAgain;
                    Melridor.ApplicationBase.SaveSettings();
                    Melridor.Logger.LogToFile("m25");
                }

                Outlook.Recipients repsCOM = null; // COM Object for Recipients; release with care
                try
                {
                    // Recipients come from the meeting item itself, whereas the task path reads
                    // them from the associated task.
                    repsCOM = m.Recipients;
                    Melridor.COMSupport.AddCOMObjectToRelease(repsCOM);
                    string html = ReadHtml(t.Filename);
                    string fulladdr = "";
                    string persons = "";
                    GetReps(repsCOM, ref fulladdr, ref persons);
                    // Returns an empty string when the meeting has no associated appointment,
                    // which prevents the send below.
                    html = ParseTextMeeting(html,m,persons);
                    if (html != "")
                    {
                        SendMail(fulladdr, m.Subject, t.Subject, html);
                    }                   
                }
                catch (System.Exception ex)
                {
                    Melridor.Logger.LogToFile("sum", ex);
                }
                finally
                {
                    // Released here whether or not the inner work failed.
                    Melridor.COMSupport.ReleaseCOM(repsCOM);
                }
            }
            catch (System.Exception ex)
            {
                Melridor.Logger.LogToFile("SendUniversalMeeting", ex);
            }
        }

        /// <summary>
        /// Gets the reps.
        /// </summary>
        /// <param name="repsCOM">The reps COM.</param>
        /// <param name="sfull">The sfull.</param>
        /// <param name="persons">The persons.</param>
        private void GetReps(Outlook.Recipients repsCOM, ref string sfull, ref string persons)
        {
            // Both outputs are reset first, so whatever the caller passed in is ignored.
            sfull = "";
            persons = "";
            // Outlook collections are 1-based, hence the loop from 1 to Count inclusive; an empty
            // collection leaves both strings empty.
            for (int i = 1; i <= repsCOM.Count; i++)
            {
                Outlook.Recipient rep = null;
                // A recipient whose item or properties cannot be read is dropped by the empty
                // catch, and the loop continues with the next index.
                try
                {
                    rep = repsCOM.Item(i);
                    Melridor.COMSupport.AddCOMObjectToRelease(rep);
                    // Each entry keeps its trailing separator: recipients A (a@x) and B (b@y) give
                    // sfull "a@x;b@y;" and persons "A, B, ".
                    sfull = sfull + rep.Address + ";";
                    persons = persons + rep.Name + ", ";
                }
                catch(System.Exception)
                {
                }
                finally
                {
                    // Each recipient is released in its own iteration rather than after the loop.
                    Melridor.COMSupport.ReleaseCOM(rep);
                }
            }
        }

        /// <summary>
        /// Reads the HTML.
        /// </summary>
        /// <param name="fn">The fn.</param>
        /// <returns></returns>
        private string ReadHtml(string fn)
        {
            System.IO.StreamReader SR;
            string S;
            try
            {
                // File.OpenText reads the template file as UTF-8.
                SR = System.IO.File.OpenText(fn);
                S = SR.ReadToEnd();
                SR.Close();
                return S;
            }
            catch (System.Exception ex)
            {
                Melridor.Logger.LogToFile("readhtml", ex);
                // On any failure the error is logged and the user sees the localized message
                // followed by the file name. The empty return then tells callers there is nothing
                // to send.
                System.Windows.Forms.MessageBox.Show(Melridor.LanguageService.GetResourceString("Nottemplatefile") + fn, "AppointmentStyler");
            }
            return "";
        }

        /// <summary>
        /// Parses the text.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="m">The m.</param>
        /// <param name="persons">The persons.</param>
        internal string ParseTextMeeting(string p, Outlook._MeetingItem m, string persons)
        {
            // Starts from the template, so if an exception occurs the catch logs it and the text
            // is returned with the replacements made so far.
            string s = p;
            Outlook.AppointmentItem ai = null;
            try
            {
                // Gets the appointment behind the meeting item without adding it to the calendar;
                // every value except subject, companies and persons is read from it.
                ai = m.GetAssociatedAppointment(false);
                Melridor.COMSupport.AddCOMObjectToRelease(ai);

                if (ai == null) return ""; // no appointment to fill the template from: no mail

                // string.Replace substitutes every occurrence and is case-sensitive, so only exact
                // lower-case tokens are filled; a null value removes the token.
                s = s.Replace("%subject%", m.Subject);
                s = s.Replace("%companies%", m.Companies);
                // Times and dates use the current culture's short-time and long-date formats.
                s = s.Replace("%starttime%", ai.Start.ToShortTimeString());
                s = s.Replace("%startdate%", ai.Start.ToLongDateString());
                string duration;
                // GetTime(90) yields "90min"; an all-day event is shown as "24h" whatever its
                // Duration is.
                duration = GetTime(ai.Duration);
                if (ai.AllDayEvent) duration = "24h";
                s = s.Replace("%duration%", duration);
                s = s.Replace("%location%", ai.Location);
                s = s.Replace("%body%", ai.Body);
                s = s.Replace("%persons%", persons);
                s = s.Replace("%endtime%", ai.End.ToShortTimeString());
                s = s.Replace("%enddate%", ai.End.ToLongDateString());
                // A bool renders as "True" or "False".
                s = s.Replace("%responserequested%", ai.ResponseRequested.ToString());

                // clean up
                s = s.Replace("%subject%", "");
                // After the first pass, a token can remain only if a later substituted value
                // brought it in, e.g. a body text containing "%subject%" (subject is replaced
                // before body); this second pass removes such leftovers.
                s = s.Replace("%companies%", "");
                s = s.Replace("%starttime%", "");
                s = s.Replace("%startdate%", "");
                s = s.Replace("%duration%", "");
                s = s.Replace("%location%", "");
                s = s.Replace("%body%", "");
                s = s.Replace("%persons%", "");
                s = s.Replace("%endtime%", "");
                s = s.Replace("%enddate%", "");
                s = s.Replace("%responserequested%", "");

            }
            catch (System.Exception ex)
            {
                Melridor.Logger.LogToFile("parseMeeting", ex);
            }
            finally
            {
                // The finally block also runs for the early empty return, so the appointment is
                // released on that path too.
                Melridor.COMSupport.ReleaseCOM(ai);
                ai = null;
            }
            return s;
        }

        /// <summary>
        /// Parses the text task.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="m">The m.</param>
        /// <param name="persons">The persons.</param>
        internal string ParseTextTask(string p, Outlook._TaskRequestItem m, string persons)
        {
            string s = p;
            Outlook.TaskItem ti = null;
            try
            {
                // Fetches its own associated task, separate from the one SendUniversalTasks holds,
                // and releases it in the finally block.
                ti = m.GetAssociatedTask(false);
                Melridor.COMSupport.AddCOMObjectToRelease(ti);

                // Persons is filled first; companies comes from the request item and every other
                // value from the task.
                s = s.Replace("%persons%", persons);

                s = s.Replace("%companies%", m.Companies);
                // GetContent turns null into an empty string and anything else into its ToString
                // text, so Role and Importance appear as plain text.
                s = s.Replace("%role%", GetContent(ti.Role));
                s = s.Replace("%subject%", GetContent(ti.Subject));
                s = s.Replace("%body%", GetContent(ti.Body));
                // StartDate and DueDate are formatted like the meeting dates: current-culture
                // short time and long date.
                s = s.Replace("%starttime%", GetContentDate(ti.StartDate).ToShortTimeString());
                s = s.Replace("%startdate%", GetContentDate(ti.StartDate).ToLongDateString());
                s = s.Replace("%duetime%", GetContentDate(ti.DueDate).ToShortTimeString());
                s = s.Replace("%duedate%", GetContentDate(ti.DueDate).ToLongDateString());              
                s = s.Replace("%importance%", GetContent(ti.Importance));

                // Second pass removing tokens that substituted values brought in, as in
                // ParseTextMeeting.
                s = s.Replace("%persons%", "");
                s = s.Replace("%companies%", "");
                s = s.Replace("%role%", "");
                s = s.Replace("%subject%", "");
                s = s.Replace("%body%", "");
                s = s.Replace("%duetime%", "");
                s = s.Replace("%duedate%", "");
                s = s.Replace("%importance%", "");

            }
            catch (System.Exception ex)
            {
                Melridor.Logger.LogToFile("parsetask", ex);
            }
            finally
            {
                Melridor.COMSupport.ReleaseCOM(ti);
                ti = null;
            }
            return s;
        }

        /// <summary>
        /// Gets the content date.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns></returns>
        private System.DateTime GetContentDate(System.DateTime o)
        {
            return o;
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns></returns>
        private string GetContent(object o)
        {
            // Null becomes an empty string, so the token is cleared instead of passing null to
            // Replace.
            if (o == null) return "";
            return o.ToString();
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        /// <param name="minutes">The minutes.</param>
        /// <returns></returns>
        private string GetTime(int minutes)
        {
            // Formats whole minutes with a suffix and no conversion to hours, e.g. 45 gives
            // "45min".
            return minutes.ToString() + "min";
        }

       /// <summary>
       /// logging to the Log file in the app folder.
       /// </summary>
       /// <param name="p">The p.</param>
        private void Log(string p)
        {
          // Forwards to the shared Logger.
          Melridor.Logger.LogToFile(p); 
        }

        /// <summary>
        /// Writes the log.
        /// </summary>
        /// <param name="text">The text.</param>
        private static void WriteLog(string text)
        {
            // Appends one line, the current long time string followed by the text, to the file at
            // ApplicationBase.GetLogPath(). AppendText creates the file if needed, and any error
            // is swallowed.
            System.IO.StreamWriter sr = null;
            try
            {
                sr= System.IO.File.AppendText(Melridor.ApplicationBase.GetLogPath());
                System.DateTime t = System.DateTime.Now;
                sr.WriteLine(t.ToLongTimeString() + " " + text);
                sr.Close();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Gets the current user address.
        /// </summary>
        /// <returns></returns>
        private string GetCurrentUserAddress()
        {
            string sAdr = "";
            Outlook.Recipient rec = null;
            try
            {
                // Reads the session's current user; any failure leaves the empty default, which
                // InitCommon then receives.
                rec = OutlookApp.Session.CurrentUser;
                Melridor.COMSupport.AddCOMObjectToRelease(rec);
                sAdr = rec.Address;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                Melridor.COMSupport.ReleaseCOM(rec);
                rec = null;
            }
            return sAdr;
        }

        #region ribbon toolbar buttons

        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonAbout control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonAbout_Click(object sender)
        {
            // The localized About text is a format string filled with the application name,
            // version and license overview, in that order.
            System.Windows.Forms.MessageBox.Show(string.Format(Melridor.LanguageService.GetResourceString("Abouttext"), Melridor.ApplicationBase.Const_ApplicationName, Melridor.ApplicationBase.VERSION, Melridor.LicensePublicService.GetLicenseOverview()), Melridor.LicensePublicService.ApplicationName);
        }

        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonBuy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonBuy_Click(object sender)
        {
          // Starts the licensing service's registration action.
          Melridor.LicensePublicService.ActionRegister();
        }

        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonOptions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonOptions_Click(object sender)
        {
            // The dialog's Settings is replaced with a copy before showing. Only on OK is a
            // further copy stored as the shared Settings and saved, so cancelling leaves the live
            // settings untouched.
            Options oform = new Options(Melridor.ApplicationBase.Settings);
            oform.Settings = Melridor.ApplicationBase.Settings.Copy(); 
            if (oform.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Melridor.ApplicationBase.Settings = oform.Settings.Copy();
                Melridor.ApplicationBase.SaveSettings();
            }
        }

        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonSupport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonSupport_Click(object sender)
        {
          // Opens the online support link through the shared Support helper.
          Melridor.Support.VisitLink(Melridor.MajorSettings.CONST_WebLinkOnlineSupport, true);
        }

        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonTryProf control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonTryProf_Click(object sender)
        {
            // Starts the professional trial through the licensing service, then calls UpdateMenu.
            Melridor.LicensePublicService.ActionTryProfessional(true,false);
            UpdateMenu();
        }

        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonFree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonFree_Click(object sender)
        {
            // Switches the license to the free mode, then calls UpdateMenu.
            Melridor.LicensePublicService.ActionSwitchToFree();
            UpdateMenu();
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        private void UpdateMenu()
        {
        }

        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonHelp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonHelp_Click(object sender)
        {
            Melridor.Support.VisitLink(Melridor.MajorSettings.CONST_HELP_ONLINE, true);
        }

        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonSendReport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonSendReport_Click(object sender)
        {
            // Hands the running Outlook instance and the support address to the reporting helper.
            Melridor.Reporting.SendReport(OutlookApp, Melridor.MajorSettings.SUPPORT_ADDRESS);
        }


        /// <summary>
        /// Handles the Click event of the adxCommandBarButtonUpdates control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void adxCommandBarButtonUpdates_Click(object sender)
        {
            Melridor.Support.VisitLink(Melridor.MajorSettings.CONST_WebLinkUpdate, true);
        }


        #endregion


    }
}
