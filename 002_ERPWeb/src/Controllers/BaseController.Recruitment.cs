using System;
using System.Web.Mvc;
using SST.Integration.Dto;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// A screen filled from one API call: the view (or partial view) with the reply's data, or the failure message as JSON.
    /// </summary>
    public partial class BaseController
    {
        protected ActionResult GetViewFromResponse<T>(WebApiResponse<T> response)
        {
            if (response == null || !response.IsSucceded)
                return ResponseFailedMessage<global::Models.Base.Resources.CommonRes>(response?.Message, response?.StatusCode ?? System.Net.HttpStatusCode.InternalServerError);
            return View(response.Response);
        }

        protected ActionResult GetPartialViewFromResponse<T>(WebApiResponse<T> response)
        {
            if (response == null || !response.IsSucceded)
                return ResponseFailedMessage<global::Models.Base.Resources.CommonRes>(response?.Message, response?.StatusCode ?? System.Net.HttpStatusCode.InternalServerError);
            return PartialView(response.Response);
        }

        /// <summary>A code that came encrypted in the URL (EncryptionManager.EncryptUrl); 0 when it does not decrypt to a number.</summary>
        protected int GetDecryptedParam(string encryptedParam)
        {
            try
            {
                int.TryParse(BLL.Base.EncryptionManager.DecryptUrl(encryptedParam), out int value);
                return value;
            }
            catch (Exception ex) when (ex is FormatException || ex is System.Security.Cryptography.CryptographicException)
            {
                return 0;
            }
        }
    }
}
