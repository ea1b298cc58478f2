namespace ERPWeb.Helper
{
    public static partial class ExtentionMethods
    {
        /// <summary>RazorParse with the fields' type named, as the resignation screens call it.</summary>
        public static string RazorParse<T>(this string body, T model) => RazorParse(body, (object)model);
    }
}
