using System.Globalization;
using System.Threading;

namespace ERPWeb.Helper
{
    /// <summary>The cultures the application is written in: Arabic and English.</summary>
    public static class CultureHelper
    {
        /// <summary>The given culture if implemented, else Arabic, the application's default.</summary>
        public static string GetImplementedCulture(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "ar";
            name = name.Trim().ToLowerInvariant();
            if (name.StartsWith("en"))
                return "en";
            return "ar";
        }

        /// <summary>
        /// The culture of the given name. Arabic is named "ar", as the callers compare it, on the data of "ar-EG": the
        /// callers set a Gregorian calendar on it, which Mono's "ar" (Umm al-Qura only) does not accept.
        /// </summary>
        public static CultureInfo CreateCulture(string name)
        {
            return GetImplementedCulture(name) == "ar" ? new ArabicCulture() : new CultureInfo("en");
        }

        private sealed class ArabicCulture : CultureInfo
        {
            public ArabicCulture() : base("ar-EG") { }

            public override string Name => "ar";
        }

        /// <summary>The current culture's language, "ar" or "en".</summary>
        public static string GetCurrentCulture()
        {
            return Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
        }
    }
}
