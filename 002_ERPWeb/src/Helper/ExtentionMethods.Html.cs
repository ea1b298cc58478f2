using System.Net;
using System.Text.RegularExpressions;

namespace ERPWeb.Helper
{
    public static partial class ExtentionMethods
    {
        /// <summary>The text of an HTML fragment (a mail body made into a WhatsApp message): line breaks and paragraph ends
        /// become new lines, the other tags are dropped and entities decoded.</summary>
        public static string HTMLStripper(this string html)
        {
            if (string.IsNullOrEmpty(html)) return html;
            string text = Regex.Replace(html, @"<\s*(br|/p|/div|/li|/tr|/h[1-6])\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }
    }
}
