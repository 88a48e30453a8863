/*
 * Tracks COM objects for release diagnostics: callers register each COM object and later release
 * it through this class. Both steps update global totals and a per-type pair of counters kept in a
 * shared static Hashtable. GetOverview then reports the totals and every type whose additions and
 * releases differ.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Collections;

namespace Melridor {
    /// <summary>
    /// Counts registrations and releases for one runtime type name.
    /// </summary>
    public class COMSupportItem {
        public int added = 0;
        public int substracted = 0;
    }

    public class COMSupport {

        public static int COMAdded = 0;
        public static int COMRemoved = 0;

        internal static void AddCOMObjectToRelease(object obj) {
            AddObject(obj);
            COMAdded++;
        }

        private static void AddObject(object obj) {
            COMSupportItem item = GetCSItem(obj);
            item.added++;
        }

        private static void SubObject(object obj) {
            COMSupportItem item = GetCSItem(obj);
            item.substracted++;
        }

        private static COMSupportItem GetCSItem(object obj) {
            string typename = "";
            // Null objects are counted under the key "null".
            if (obj == null) typename = "null"; else typename = obj.GetType().ToString();

            // A counter entry is created the first time a type name is seen.
            if (!_typeCounters.ContainsKey(typename)) _typeCounters.Add(typename, new COMSupportItem());

            return _typeCounters[typename] as COMSupportItem;
        }

        public static Hashtable _typeCounters = new Hashtable(); 

        public static void ReleaseCOM(object item) {
            try {
                // The release counters are updated even when the item is null or releasing it
                // throws.
                if (item != null) {
                    Marshal.ReleaseComObject(item);
                }
            }
            catch (Exception) {
            }
            SubObject(item);
            COMRemoved++;
        }

        public static string GetOverview() {
            string retval = "COM +" + COMAdded.ToString() + " -" + COMRemoved.ToString();
            if (_typeCounters == null) return retval;
            
            foreach (System.Collections.DictionaryEntry de in _typeCounters) {
                string key = (string)de.Key;
                COMSupportItem item = (COMSupportItem)de.Value;
                // Types whose registrations and releases match are left out, so only unbalanced
                // types are listed.
                if(item.added != item.substracted)
                    retval += key + " +" + item.added.ToString() + " -" + item.substracted.ToString() + "; ";
            }

            return retval;
        }


        public static Hashtable _objectReferenceCounter = new Hashtable(); 

        public static void CleanUp() {
        }

    }

}
