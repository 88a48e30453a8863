/*
 * String table for UI text. LanguageService keeps one current provider chosen by
 * InitLanguageProvider and forwards lookups to it. Providers fill a Hashtable from ids to texts in
 * their constructors through SetTerm. English is the only provider and is chosen for every
 * language code. InitLanguageProvider must run before any lookup, because CurrentProvider starts
 * as null.
 */
using System;
using System.Collections;

namespace Melridor
{
    #region STATUS
    
    public enum LanguageCode
    {
        Unspecified,
        English,
        Deutsch,
        Espanol,
    }

    public class LanguageService
    {
        public static void InitLanguageProvider(string language)
        {
            // Both branches create the English provider, so "us" and any other code give the same
            // result.
            switch (language)
            {
                case "us":
                    LanguageService.CurrentProvider = new LanguageProviderEnglish();
                    break;
                default:
                    LanguageService.CurrentProvider = new LanguageProviderEnglish();
                    break;
            }

        }

        public static LanguageCode GetLanguageCode()
        {
            return CurrentProvider.GetLanguageCode();
        }

        public static string GetResourceString(string Id)
        {
            return CurrentProvider.GetString(Id);
        }

        public static LanguageProvider CurrentProvider;
    }

	public abstract class LanguageProvider
	{
		public abstract LanguageCode GetLanguageCode();

		/// <summary>
		/// The Hashtable indexer returns null for an unknown id, so a missing term yields null
		/// rather than an exception.
		/// </summary>
		public string GetString(string id)
		{
			return (string) _terms[id];
		}

        public Hashtable _terms = new Hashtable(1000);

        /// <summary>
        /// The first definition wins: a duplicate id is logged and ignored. A null id makes
        /// ContainsKey throw, and that exception is caught and logged.
        /// </summary>
        public void SetTerm(string id, string term)
        {
            try
            {
                if (_terms.ContainsKey(id))
                {
                    Logger.LogToFile("Already Exists:" + id);
                    return;
                }

                _terms.Add(id, term);
            }
            catch (Exception ex)
            {
                Logger.LogToFile("SetTerm", ex);
            }
        }
	}

    #endregion

    #region IMPL

    public class LanguageProviderEnglish : LanguageProvider
    {
        public override LanguageCode GetLanguageCode()
        {
            return LanguageCode.English;
        }

        public LanguageProviderEnglish()
        {
            // Terms containing {0}, {1} or {2} are format strings, so callers need to pass at
            // least that many arguments to string.Format.
            SetTerm("Wiz1", "Welcome to {0} Version {1}!\r\n" +
                "\r\nThis application helps you to send automatically well designed and human readable Appointment Requests and Task Requests from Outlook!" +
                "\r\nTogether with every appointment/task request this application sends an email which contains all important information in a readable form!" + 
                "\r\n\r\nPlease see the options dialog for customizing your outgoing emails!" + 
                "\r\n\r\n\r\nHave fun with this Outlook-Addon!" + 
                "\r\n\r\nYour Melridor Team");

            SetTerm("NoStdAppointment", "Error: No standard appointment template definied! Please open options!");
            SetTerm("ErrorNoSTDTask", "Error: No standard task template definied! Please open options!");
            SetTerm("Nottemplatefile", "Error: Template file not existing or corrupt: ");
            SetTerm("Abouttext", "{0} Version {1}" +
                "\r\n\r\n{2}" +
                "\r\n\r\n(c) 2010 Copyright Melridor Informationssysteme GmbH");
        }
    }

    #endregion
}
