using System.Threading;

namespace ERPWeb.Helper
{
    /// <summary>The cultures the application is written in: Arabic ("ar") and English ("en").</summary>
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

        public static string GetCurrentCulture()
        {
            return Thread.CurrentThread.CurrentCulture.Name;
        }
    }
}
