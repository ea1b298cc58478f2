using System.Reflection;
using System.Resources;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// The text of a resource key that an API answered with, looked up in TRes; the key itself when TRes has no such key.
        /// </summary>
        protected string ResourceMessage<TRes>(string key)
        {
            if (string.IsNullOrEmpty(key))
                return global::Models.Base.Resources.ValidationMessageRes.GeneralError;
            var resourceManager = typeof(TRes).GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as ResourceManager;
            return resourceManager?.GetString(key, Thread.CurrentThread.CurrentUICulture) ?? key;
        }

        /// <summary>The API's failure answered with the common validation messages (ResponseFailedMessage of ValidationMessageRes).</summary>
        protected JsonResult ResponseFailedMessage(string message, System.Net.HttpStatusCode statusCode)
        {
            return ResponseFailedMessage<global::Models.Base.Resources.ValidationMessageRes>(message, statusCode);
        }
    }
}
