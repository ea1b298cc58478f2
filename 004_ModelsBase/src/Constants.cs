namespace Models.Base
{
    /// <summary>The constants shared by the application, grouped by subject (callers import them with using static).</summary>
    public static class Constants
    {
        /// <summary>The constants of the notification mails.</summary>
        public static class MailConstants
        {
        }
    }
}
