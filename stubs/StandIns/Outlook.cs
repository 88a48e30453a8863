// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook), which is not served by any
// registry: plain in-memory classes under the names AppointmentStyler uses. Sending an item raises the
// application's ItemSend first, then the item counts as sent (Sent); Display() puts a mail into Displayed.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0,
    }

    public enum OlAttachmentType
    {
        olByValue = 1,
    }

    public class _Application
    {
        public _Application(string currentUserAddress)
        {
            Session = new NameSpace(new Recipient(currentUserAddress, currentUserAddress));
        }

        /// <summary>
        /// Only the item is passed here. Outlook's ItemSend also passes a by-reference Cancel flag
        /// that lets a handler stop the send.
        /// </summary>
        public event Action<object> ItemSend;

        public List<object> Sent { get; } = new List<object>();

        public List<_MailItem> Displayed { get; } = new List<_MailItem>();

        /// <summary>
        /// This stub returns a fixed version string, whereas Outlook reports the version that is
        /// installed.
        /// </summary>
        public string Version { get { return "16.0.0.0"; } }

        public NameSpace Session { get; private set; }

        /// <summary>
        /// This stub ignores itemType and always returns a mail item. Outlook creates an item of
        /// the type that was asked for.
        /// </summary>
        public object CreateItem(OlItemType itemType)
        {
            return new MailItem(this);
        }

        internal void Send(object item)
        {
            ItemSend?.Invoke(item);
            Sent.Add(item);
        }
    }

    public class NameSpace
    {
        public NameSpace(Recipient currentUser)
        {
            CurrentUser = currentUser;
        }

        public Recipient CurrentUser { get; private set; }
    }

    /// <summary>
    /// A 1-based collection, as Outlook's collections are.
    /// </summary>
    public class OutlookCollection<T>
    {
        protected readonly List<T> _Items = new List<T>();

        public int Count { get { return _Items.Count; } }

        public T Item(int index)
        {
            return _Items[index - 1];
        }
    }

    public class Recipient
    {
        public Recipient(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; private set; }

        public string Address { get; private set; }
    }

    public class Recipients : OutlookCollection<Recipient>
    {
        /// <summary>
        /// Adds "Name &lt;address&gt;" or a bare address, resolved as Outlook does.
        /// </summary>
        public Recipient Add(string name)
        {
            int open = name.IndexOf('<');
            Recipient recipient = open < 0
                ? new Recipient(name.Trim(), name.Trim())
                : new Recipient(name.Substring(0, open).Trim(), name.Substring(open + 1).Trim().TrimEnd('>'));
            _Items.Add(recipient);
            return recipient;
        }
    }

    public class Attachment
    {
        public string FileName { get; set; }

        public byte[] Content { get; set; }
    }

    public class Attachments : OutlookCollection<Attachment>
    {
        /// <summary>
        /// Attaches a copy of the file as it is now (by value).
        /// </summary>
        public Attachment Add(object source, OlAttachmentType type, int position, string displayName)
        {
            string path = (string)source;
            Attachment attachment = new Attachment();
            attachment.FileName = displayName == "" ? Path.GetFileName(path) : displayName;
            attachment.Content = File.ReadAllBytes(path);
            _Items.Add(attachment);
            return attachment;
        }
    }

    /// <summary>
    /// What every item of the stand-in shares; sending goes through the application.
    /// </summary>
    public abstract class OutlookItem
    {
        protected readonly _Application _Application;

        protected OutlookItem(_Application application)
        {
            _Application = application;
        }

        public string Subject { get; set; } = "";

        public string Body { get; set; } = "";

        public void Send()
        {
            _Application.Send(this);
        }
    }

    public class _MailItem : OutlookItem
    {
        public _MailItem(_Application application) : base(application)
        {
        }

        public string To { get; set; } = "";

        public string BCC { get; set; } = "";

        public string HTMLBody { get; set; } = "";

        public Attachments Attachments { get; } = new Attachments();

        /// <summary>
        /// This stub ignores modal and opens no window. Outlook shows the item in an inspector
        /// window, modal or not as asked.
        /// </summary>
        public void Display(object modal)
        {
            _Application.Displayed.Add(this);
        }
    }

    public class MailItem : _MailItem
    {
        public MailItem(_Application application) : base(application)
        {
        }
    }

    public class _AppointmentItem : OutlookItem
    {
        public _AppointmentItem(_Application application) : base(application)
        {
        }

        public DateTime Start { get; set; }

        /// <summary>
        /// Length in minutes.
        /// </summary>
        public int Duration { get; set; }

        public DateTime End { get { return Start.AddMinutes(Duration); } }

        public string Location { get; set; } = "";

        public bool AllDayEvent { get; set; }

        public bool ResponseRequested { get; set; } = true;
    }

    public class AppointmentItem : _AppointmentItem
    {
        public AppointmentItem(_Application application) : base(application)
        {
        }
    }

    public class _MeetingItem : OutlookItem
    {
        readonly AppointmentItem _Appointment;

        public _MeetingItem(_Application application, AppointmentItem appointment) : base(application)
        {
            _Appointment = appointment;
            Subject = appointment?.Subject ?? "";
        }

        public string Companies { get; set; } = "";

        public Recipients Recipients { get; } = new Recipients();

        /// <summary>
        /// This stub ignores addToCalendar. In Outlook, true also saves the appointment to the
        /// calendar.
        /// </summary>
        public AppointmentItem GetAssociatedAppointment(bool addToCalendar)
        {
            return _Appointment;
        }
    }

    public class _TaskItem : OutlookItem
    {
        public _TaskItem(_Application application) : base(application)
        {
        }

        public Recipients Recipients { get; } = new Recipients();

        public string Role { get; set; } = "";

        public DateTime StartDate { get; set; }

        public DateTime DueDate { get; set; }

        public string Importance { get; set; } = "Normal";
    }

    public class TaskItem : _TaskItem
    {
        public TaskItem(_Application application) : base(application)
        {
        }
    }

    public class _TaskRequestItem : OutlookItem
    {
        readonly TaskItem _Task;

        public _TaskRequestItem(_Application application, TaskItem task) : base(application)
        {
            _Task = task;
            Subject = task.Subject;
        }

        public string Companies { get; set; } = "";

        /// <summary>
        /// This stub ignores addToTaskList. In Outlook, true also adds the task to the task list.
        /// </summary>
        public TaskItem GetAssociatedTask(bool addToTaskList)
        {
            return _Task;
        }
    }
}
