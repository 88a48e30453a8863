// Stand-in for Add-in Express for Office (AddinExpress.MSO), which is not served by any registry: the
// module, the Outlook events component and the command bar components that AddinModule uses, plus
// OnConnection (Outlook loading the add-in) and PerformClick (the user clicking a button).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);

    public delegate void ADXClick_EventHandler(object sender);

    public enum ADXOfficeHostApp
    {
        ohaOutlook = 4,
    }

    public enum ADXMsoBarProtection
    {
        msoBarNoCustomize = 1,
    }

    [Flags]
    public enum ADXOlExplorerItemTypes
    {
        olMailItem = 1,
        olAppointmentItem = 2,
        olContactItem = 4,
        olTaskItem = 8,
        olJournalItem = 16,
        olNoteItem = 32,
        olPostItem = 64,
        olDistributionListItem = 128,
    }

    public class ADXAddinModule : Component
    {
        const string OutlookAddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";

        public string AddinName { get; set; }

        public bool RegisterForAllUsers { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public object HostApplication { get; private set; }

        public AppDomain ADXAppDomain { get { return AppDomain.CurrentDomain; } }

        public event ADXEvents_EventHandler AddinInitialize;

        public event ADXEvents_EventHandler AddinStartupComplete;

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls()
        {
            // the stand-in puts no controls into a host's UI, so there is nothing to remove
        }

        /// <summary>
        /// What Outlook does when it loads the add-in.
        /// </summary>
        public void OnConnection(Outlook._Application application)
        {
            HostApplication = application;
            AddinInitialize?.Invoke(this, EventArgs.Empty);
            foreach (IComponent component in GetContainer().Components)
            {
                ADXOutlookAppEvents events = component as ADXOutlookAppEvents;
                if (events != null)
                    application.ItemSend += events.OnItemSend;
            }
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Records the add-in (by its ProgId) under the current user's Outlook add-ins key.
        /// </summary>
        public static void ADXRegister(Type t)
        {
            ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t);
            // This stub always writes under the current user, whatever RegisterForAllUsers says,
            // and registers no COM class. Add-in Express also registers the module for COM and
            // uses the machine-wide key when RegisterForAllUsers is set.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OutlookAddinsKey + GetProgId(t)))
            {
                key.SetValue("FriendlyName", module.AddinName);
                key.SetValue("LoadBehavior", 3);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(OutlookAddinsKey + GetProgId(t), false);
        }

        static string GetProgId(Type t)
        {
            return ((ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute))).Value;
        }
    }

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public ADXOlItemSendEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event ADXOlItemSend_EventHandler ItemSend;

        internal void OnItemSend(object item)
        {
            ItemSend?.Invoke(this, new ADXOlItemSendEventArgs(item));
        }
    }

    public class ADXOlExplorerCommandBar : Component
    {
        public ADXOlExplorerCommandBar(IContainer container)
        {
            container.Add(this);
        }

        public string CommandBarName { get; set; }

        public string CommandBarTag { get; set; }

        public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();

        public ADXOlExplorerItemTypes ItemTypes { get; set; }

        public ADXMsoBarProtection Protection { get; set; }

        public bool Temporary { get; set; }

        public int UpdateCounter { get; set; }
    }

    public class ADXCommandBarControl : Component
    {
        public ADXCommandBarControl(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; }

        public string ControlTag { get; set; }

        public bool BeginGroup { get; set; }

        public bool Temporary { get; set; }

        public int UpdateCounter { get; set; }
    }

    public class ADXCommandBarPopup : ADXCommandBarControl
    {
        public ADXCommandBarPopup(IContainer container) : base(container)
        {
        }

        public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton(IContainer container) : base(container)
        {
        }

        public Color ImageTransparentColor { get; set; }

        public event ADXClick_EventHandler Click;

        /// <summary>
        /// What Outlook does when the user clicks the button.
        /// </summary>
        public void PerformClick()
        {
            Click?.Invoke(this);
        }
    }
}
