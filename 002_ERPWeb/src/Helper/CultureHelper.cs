using System.Threading;

namespace ERPWeb.Helper
{
    /// <summary>The cultures the application is written in: Arabic and English.</summary>
    public static class CultureHelper
    {
        /// <summary>
        /// The given culture if implemented, else Arabic, the application's default. Arabic is "ar-EG": the callers set
        /// a Gregorian calendar on it, which Mono's neutral "ar" and "ar-SA" do not accept.
        /// </summary>
        public static string GetImplementedCulture(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "ar-EG";
            name = name.Trim().ToLowerInvariant();
            if (name.StartsWith("en"))
                return "en";
            return "ar-EG";
        }

        /// <summary>The current culture's language, "ar" or "en".</summary>
        public static string GetCurrentCulture()
        {
            return Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
        }
    }
}
