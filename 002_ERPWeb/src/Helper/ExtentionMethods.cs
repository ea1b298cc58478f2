using System;

namespace ERPWeb.Helper
{
    /// <summary>
    /// Extension methods of the web application. Partial: each kind of helper may add its members in a file of its own.
    /// </summary>
    public static partial class ExtentionMethods
    {
        /// <summary>
        /// Fills a mail template's @Model.X placeholders from the fields object, through RazorEngine (the template
        /// is given the model's type by a leading @model line, as the notification service does).
        /// </summary>
        public static string RazorParse(this string body, object model)
        {
            string newBody = "@model " + model.GetType().FullName + Environment.NewLine + body;
            return RazorEngine.Razor.Parse(newBody, model);
        }
    }
}
