using NotificationServiceModels;

namespace NotificationServiceBLL.Global
{
    /// <summary>The repositories' language from a user's language code ("ar", "en").</summary>
    public static class LanguageHelper
    {
        /// <summary>"en" (any case) gives English; anything else, or nothing, Arabic, the product's default.</summary>
        public static Languages ToLanguage(string lang)
        {
            return string.Equals(lang?.Trim(), "en", System.StringComparison.OrdinalIgnoreCase) ? Languages.English : Languages.Arabic;
        }
    }
}
