using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// Turns the API services' WebApiResponse into the JSON the area screens read: a save or delete gives
    /// { success, error, data }, a grid read gives the grid's { Data, Total } (Errors when the call failed).
    /// </summary>
    public partial class BaseController
    {
        /// <summary>
        /// checkResult: the response carries a bool (delete, update) that must be true as well as the call.
        /// </summary>
        protected JsonResult GetJsonResultFromResponse<T>(WebApiResponse<T> response, bool checkResult = false)
        {
            var success = response != null && response.IsSucceded;
            if (success && checkResult && response.Response is bool done)
                success = done;
            var error = success ? null : (string.IsNullOrEmpty(response?.Message) ? global::Models.Base.Resources.ValidationMessageRes.GeneralError : response.Message);
            return Json(new { success, error, data = response == null ? default(T) : response.Response }, JsonRequestBehavior.AllowGet);
        }

        protected JsonResult GetJsonResultFromResponseList<T>(WebApiResponse<List<T>> response)
        {
            var items = response != null && response.IsSucceded && response.Response != null ? response.Response : new List<T>();
            var result = new DataSourceResult { Data = items, Total = items.Count };
            if (response == null || !response.IsSucceded)
                result.Errors = response?.Message ?? global::Models.Base.Resources.ValidationMessageRes.GeneralError;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        protected JsonResult GetJsonResultFromResponsePagingResult<T>(WebApiResponse<PagingResult<T>> response)
        {
            var result = ConvertPagingResultToDataSourceResult(response != null && response.IsSucceded ? response.Response : null);
            if (response == null || !response.IsSucceded)
                result.Errors = response?.Message ?? global::Models.Base.Resources.ValidationMessageRes.GeneralError;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
