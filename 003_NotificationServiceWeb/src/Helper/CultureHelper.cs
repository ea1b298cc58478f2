using System;
using System.Linq;

namespace NotificationServiceWeb.Helper
{
    /// <summary>The cultures the site is written for, and the one to use for a user's language.</summary>
    public static class CultureHelper
    {
        private static readonly string[] ImplementedCultures = { "ar-EG", "en-US" };

        /// <summary>
        /// The implemented culture for a language or culture name ("en", "en-GB" give "en-US");
        /// an unknown or empty name gives the first, Arabic.
        /// </summary>
        public static string GetImplementedCulture(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return ImplementedCultures[0];
            }
            var language = name.Trim().Split('-')[0];
            return ImplementedCultures.FirstOrDefault(c => c.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? ImplementedCultures.FirstOrDefault(c => c.StartsWith(language + "-", StringComparison.OrdinalIgnoreCase))
                ?? ImplementedCultures[0];
        }
    }
}
