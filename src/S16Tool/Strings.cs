using System;
using System.Globalization;
using System.IO;
using NGettext;

namespace S16Tool
{
    /// <summary>
    /// Translates the English texts of the UI through the gettext catalog of the current culture
    /// (locale/&lt;lang&gt;/LC_MESSAGES/S16Tool.mo beside the exe). Without a catalog or an entry the
    /// text itself is returned.
    /// </summary>
    public static class Strings
    {
        const string DOMAIN = "S16Tool";

        static CultureInfo itsCulture = new CultureInfo("en");
        static ICatalog itsCatalog = CreateCatalog(itsCulture);

        public static CultureInfo Culture
        {
            get { return itsCulture; }
            set
            {
                itsCulture = value ?? new CultureInfo("en");
                itsCatalog = CreateCatalog(itsCulture);
            }
        }

        /// <summary>
        /// Returns the translated text as it is; callers that format it do so themselves.
        /// </summary>
        public static string T(string text)
        {
            return itsCatalog.GetString(text);
        }

        public static string T(string format, params object[] args)
        {
            return itsCatalog.GetString(format, args);
        }

        static ICatalog CreateCatalog(CultureInfo culture)
        {
            return new Catalog(DOMAIN, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "locale"), culture);
        }
    }
}
