/*
 * Dialog that lets the user choose one of the configured templates for a meeting or task request
 * and say whether to be asked again. The constructor fills the list from
 * ApplicationBase.Settings.Templates and preselects the standard template for that kind of
 * request. Once the dialog closes, callers read SelectedTemplate and AskAgain. InitDialog is
 * shared with Options, so both forms get the same fixed frame and OK/Cancel pair.
 */
using System.Drawing;
using System.Windows.Forms;
using Melridor;

namespace UniversalAppointmentsAddin
{
    /// <summary>
    /// Asks which template to use for the request being sent.
    /// </summary>
    public class Confirmation : Form
    {
        ListBox _ListTemplates = new ListBox();
        CheckBox _CheckAskAgain = new CheckBox();

        public Confirmation(bool appointment)
        {
            InitDialog(this, "AppointmentStyler", 320, 250);

            Label labelSelect = new Label();
            labelSelect.Text = "Template for this " + (appointment ? "meeting" : "task") + " request:";
            labelSelect.SetBounds(12, 12, 296, 20);

            _ListTemplates.SetBounds(12, 36, 296, 140);
            foreach (TemplateItem t in ApplicationBase.Settings.Templates)
                _ListTemplates.Items.Add(t);
            // If the standard getter returns null or an item that is not in the list, nothing is
            // selected and SelectedTemplate gives null.
            _ListTemplates.SelectedItem = appointment
                ? ApplicationBase.Settings.GetStandardTemplateAppointment()
                : ApplicationBase.Settings.GetStandardTemplateTask();

            _CheckAskAgain.Text = "Ask again";
            // Starts checked, so AskAgain stays true unless the user clears it.
            _CheckAskAgain.Checked = true;
            _CheckAskAgain.SetBounds(12, 184, 296, 24);

            Controls.AddRange(new Control[] { labelSelect, _ListTemplates, _CheckAskAgain });
        }

        public TemplateItem SelectedTemplate
        {
            get
            {
                return _ListTemplates.SelectedItem as TemplateItem;
            }
        }

        public bool AskAgain
        {
            get
            {
                return _CheckAskAgain.Checked;
            }
        }

        /// <summary>
        /// Makes the form a fixed dialog with OK and Cancel at its bottom right.
        /// </summary>
        internal static void InitDialog(Form form, string text, int width, int height)
        {
            form.Text = text;
            form.ClientSize = new Size(width, height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.StartPosition = FormStartPosition.CenterScreen;

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            // The buttons sit 12 pixels in from the right and bottom edges, with 6 pixels between
            // them. For 320 by 250, OK spans x 152 to 227 and Cancel spans x 233 to 308, both at y
            // 214.
            buttonOK.SetBounds(width - 168, height - 36, 75, 24);

            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(width - 87, height - 36, 75, 24);

            form.Controls.Add(buttonOK);
            form.Controls.Add(buttonCancel);
            // Enter and Esc press OK or Cancel, and each button's DialogResult closes a modally
            // shown form with that result.
            form.AcceptButton = buttonOK;
            form.CancelButton = buttonCancel;
        }
    }
}
