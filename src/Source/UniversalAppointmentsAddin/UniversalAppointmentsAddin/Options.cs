/*
 * Dialog that edits a MajorSettings object in place. Assigning Settings loads the check boxes and
 * the address text and rebuilds the template list. Reading Settings writes those controls back and
 * returns the same object. Template edits (add, remove, standard flags, subject prefix) change
 * that object's Templates at once, as the user acts. The check boxes and the address reach the
 * object only when Settings is read. ShowTemplates refills the list and then refreshes the subject
 * box and the label that shows the standard templates.
 */
using System;
using System.Windows.Forms;
using Melridor;

namespace UniversalAppointmentsAddin
{
    /// <summary>
    /// Edits a copy of the settings: what is sent, to whom, and the templates.
    /// </summary>
    public class Options : Form
    {
        /// <summary>
        /// Assigned only through the Settings setter, and the getter returns this same object.
        /// </summary>
        MajorSettings _Settings;

        CheckBox _CheckOnAppointment = new CheckBox();
        CheckBox _CheckConfirmAppointment = new CheckBox();
        CheckBox _CheckOnTask = new CheckBox();
        CheckBox _CheckConfirmTask = new CheckBox();
        CheckBox _CheckAsBCC = new CheckBox();
        TextBox _TextOwnAddress = new TextBox();
        ListBox _ListTemplates = new ListBox();
        TextBox _TextSubject = new TextBox();
        Label _LabelStandard = new Label();

        public Options(MajorSettings settings)
        {
            // A height of 466 puts OK and Cancel at y 430, below the standard label, which ends at
            // 376 + 44 = 420.
            Confirmation.InitDialog(this, "AppointmentStyler Options", 460, 466);

            AddCheckBox(_CheckOnAppointment, "Send a styled mail with each meeting request", 12);
            AddCheckBox(_CheckConfirmAppointment, "Ask for the template of each meeting request", 36);
            AddCheckBox(_CheckOnTask, "Send a styled mail with each task request", 60);
            AddCheckBox(_CheckConfirmTask, "Ask for the template of each task request", 84);
            AddCheckBox(_CheckAsBCC, "Send to the own address, with the recipients as BCC", 108);

            AddLabel("Own address:", 143);
            _TextOwnAddress.SetBounds(120, 140, 328, 22);
            AddLabel("Templates:", 176);
            _ListTemplates.SetBounds(12, 200, 276, 130);
            _ListTemplates.SelectedIndexChanged += ListTemplates_SelectedIndexChanged;
            AddButton("Add...", 200, ButtonAdd_Click);
            AddButton("Remove", 230, ButtonRemove_Click);
            AddButton("Standard for meetings", 260, delegate { SetStandard(true); });
            AddButton("Standard for tasks", 290, delegate { SetStandard(false); });
            AddLabel("Subject prefix:", 343);
            _TextSubject.SetBounds(120, 340, 328, 22);
            _TextSubject.TextChanged += TextSubject_TextChanged;
            _LabelStandard.SetBounds(12, 376, 436, 44);

            Controls.AddRange(new Control[] { _TextOwnAddress, _ListTemplates, _TextSubject, _LabelStandard });

            Settings = settings;
        }

        /// <summary>
        /// Set: the settings to edit. Get: those settings with what the controls hold.
        /// </summary>
        public MajorSettings Settings
        {
            get
            {
                // The control states are copied in each time Settings is read. The subject prefix
                // is not copied here because TextSubject_TextChanged already stores it as the user
                // types.
                _Settings.OnAppointment = _CheckOnAppointment.Checked;
                _Settings.ConfirmAppointment = _CheckConfirmAppointment.Checked;
                _Settings.OnTask = _CheckOnTask.Checked;
                _Settings.ConfirmTask = _CheckConfirmTask.Checked;
                _Settings.AsBCC = _CheckAsBCC.Checked;
                _Settings.OwnAddress = _TextOwnAddress.Text;
                return _Settings;
            }
            set
            {
                _Settings = value;
                _CheckOnAppointment.Checked = value.OnAppointment;
                _CheckConfirmAppointment.Checked = value.ConfirmAppointment;
                _CheckOnTask.Checked = value.OnTask;
                _CheckConfirmTask.Checked = value.ConfirmTask;
                _CheckAsBCC.Checked = value.AsBCC;
                _TextOwnAddress.Text = value.OwnAddress;
                // Passing null leaves nothing selected, which disables the subject box through
                // ListTemplates_SelectedIndexChanged.
                ShowTemplates(null);
            }
        }

        TemplateItem SelectedTemplate
        {
            get
            {
                return _ListTemplates.SelectedItem as TemplateItem;
            }
        }

        void AddCheckBox(CheckBox box, string text, int top)
        {
            box.Text = text;
            box.SetBounds(12, top, 436, 22);
            Controls.Add(box);
        }

        void AddLabel(string text, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(12, top, 100, 20);
            Controls.Add(label);
        }

        void AddButton(string text, int top, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(300, top, 148, 24);
            button.Click += click;
            Controls.Add(button);
        }

        void ShowTemplates(TemplateItem select)
        {
            _ListTemplates.Items.Clear();
            foreach (TemplateItem t in _Settings.Templates)
                _ListTemplates.Items.Add(t);
            // A null item, or one not in the list, leaves nothing selected. The handler is then
            // called directly because a selection that stays at none may raise no
            // SelectedIndexChanged, and the subject box must still match the selection.
            _ListTemplates.SelectedItem = select;
            ListTemplates_SelectedIndexChanged(this, EventArgs.Empty);
            ShowStandard();
        }

        void ShowStandard()
        {
            TemplateItem appointment = _Settings.GetStandardTemplateAppointment();
            TemplateItem task = _Settings.GetStandardTemplateTask();
            _LabelStandard.Text = "Standard for meetings: " + (appointment == null ? "-" : appointment.Name) +
                "\r\nStandard for tasks: " + (task == null ? "-" : task.Name);
        }

        void SetStandard(bool appointment)
        {
            TemplateItem selected = SelectedTemplate;
            // With no template selected the button does nothing, and the current standard stays.
            if (selected == null)
                return;

            // Every other template has the flag cleared, so at most one template is standard for
            // the chosen kind. For example, with templates A, B and C and B selected, only B ends
            // with the flag true.
            foreach (TemplateItem t in _Settings.Templates)
            {
                if (appointment)
                    t.AsStandardAppointment = t == selected;
                else
                    t.AsStandardTask = t == selected;
            }
            ShowStandard();
        }

        void ListTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            TemplateItem selected = SelectedTemplate;
            _TextSubject.Enabled = selected != null;
            // Setting Text can fire TextSubject_TextChanged, which only stores the same string
            // back into the selected template. With no selection it stores nothing.
            _TextSubject.Text = selected == null ? "" : selected.Subject;
        }

        void TextSubject_TextChanged(object sender, EventArgs e)
        {
            // The list holds the very objects in _Settings.Templates, so the typed prefix lands
            // directly in that template.
            if (SelectedTemplate != null)
                SelectedTemplate.Subject = _TextSubject.Text;
        }

        void ButtonAdd_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "HTML templates (*.html;*.htm)|*.html;*.htm|All files (*.*)|*.*";
                dialog.InitialDirectory = ApplicationBase.GetTemplatesTargetPath();
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;

                // The new template starts with an empty subject and neither standard flag.
                // EnsureStandard runs before the redraw, so the label shows whatever flags it
                // leaves.
                TemplateItem t = new TemplateItem(dialog.FileName, "", false, false);
                _Settings.Templates.Add(t);
                _Settings.EnsureStandard();
                // Selecting the new item loads its empty subject into the box, ready for editing.
                ShowTemplates(t);
            }
        }

        void ButtonRemove_Click(object sender, EventArgs e)
        {
            TemplateItem selected = SelectedTemplate;
            if (selected == null)
                return;

            _Settings.RemoveTemplate(selected);
            // Afterwards nothing is selected, and the label is rebuilt from whatever standard
            // flags RemoveTemplate leaves.
            ShowTemplates(null);
        }
    }
}
