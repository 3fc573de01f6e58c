/*
 * Reads three appSettings entries from the application configuration on every access.
 * ApplicationName turns its text into an ApplicationNamesEnum member; the other two return the
 * text as stored, or null when the key is absent.
 */
using System;
using System.Configuration;

namespace Fenlalio.CommonLibrary.Common
{
    public enum ApplicationNamesEnum
    {
        PortableService,
        Receiver
    }

    public static class CommonSettings
    {
        public static ApplicationNamesEnum ApplicationName
        {
            // This Enum.Parse overload is case-sensitive. A missing key throws
            // ArgumentNullException, and text that names no member throws ArgumentException. A
            // number such as "1" parses to Receiver.
            get { return (ApplicationNamesEnum)Enum.Parse(typeof(ApplicationNamesEnum), ConfigurationManager.AppSettings["ApplicationName"]); }
        }

        public static string SystemCompanyCode
        {
            get { return ConfigurationManager.AppSettings["SystemCompanyCode"]; }
        }

        public static string SystemUserCode
        {
            get { return ConfigurationManager.AppSettings["SystemUserCode"]; }
        }
    }
}
