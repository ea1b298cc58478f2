namespace ERPWeb.Helper
{
    public static partial class ExtentionMethods
    {
        /// <summary>The text encrypted for a URL's query (EncryptionManager.EncryptUrl).</summary>
        public static string EncryptUrl(this string plainText) => BLL.Base.EncryptionManager.EncryptUrl(plainText);
    }
}
