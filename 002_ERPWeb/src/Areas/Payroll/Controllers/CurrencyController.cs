/*
 * Handles the payroll currency screens: an Index page, a Kendo grid read, an add/edit dialog, save
 * and delete posts, and a cached currency list. Index also loads the non-parent accounts chart
 * entries into ViewBag, using a LookupRepository built from the controller's connection string and
 * current language. Each action other than the cached list checks a privilege and returns the
 * UnAuthorized view on failure. Everything else goes through the injected payroll API service. The
 * GET Save prepares the dialog, and the POST Save chooses add or edit by whether CurrencyCode is
 * set.
 */
using System;
using System.Web.Mvc;
using ERPWeb.Helper;
using ERPWeb.Controllers;
using System.Web;
using Models.Payroll;
using Models.BasicData.Resources;
using Models.Base.Resources;
using System.Threading.Tasks;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using Models.Base;
using global::Models.Payroll;
using SST.Integration.Dto;
using global::ERPWeb.Areas.Payroll.IServices;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class CurrencyController : BaseController
    {
        /// <summary>
        /// Assigned only in the constructor and shared by every action.
        /// </summary>
        readonly IApiPayrollService _apiPayrollService;
        public CurrencyController( IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;
        }

        // GET: Currency
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            // This check passes the numeric privilege code directly instead of a
            // PersonalPrivileges member. A failed check returns the UnAuthorized view.
            if (!CheckAuthorization(25039))
                return View(UnAuthorized);
            // A new repository is created for each Index request, using the controller's
            // connection string and current language.
            var LookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);

            // The chart list is fetched synchronously and reaches the view only through
            // ViewBag.AccountsChartResult.
            var AccountsChartResult = LookupRepository.GetAccountsChartNotParentId(ConnectionString);
            ViewBag.AccountsChartResult = AccountsChartResult;

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Currency_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {

            // Copies the grid's paging request onto the search model before the service call, so
            // paging travels with the search terms.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiPayrollService.Currency_Read(searchModel);

            var result = response.Response;
            // When the service returns no payload, an empty paging result keeps the grid response
            // well formed.
            if (result == null)
            {
                result = new PagingResult<CurrencyModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(byte? id)
        {
            // A null id selects the add privilege and a non-null id selects the edit privilege, so
            // one action serves both dialogs.
            var privilegeCode = id.HasValue ? PersonalPrivileges.CurrencyEdit : PersonalPrivileges.CurrencyAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            // A new currency gets the next serial from the service, shown in an otherwise empty
            // model. Nothing is saved at this point.
            if (!id.HasValue)
            {
                var Serial = await _apiPayrollService.GetNextSerialCurrency();

                CurrencyModel CurrencyModel = new CurrencyModel();
                CurrencyModel.Serial = Serial.Response.ToString();
                return PartialView(CurrencyModel);
            }

            var response = await _apiPayrollService.GetCurrency(id);

            // A failed fetch of an existing currency returns the service's message and status code
            // instead of the partial view.
            if (!response.IsSucceded)
            {
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }

            return PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(CurrencyModel model)
        {

            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.CurrencySave))
                return View(UnAuthorized);
            try
            {
                // Validation failures stop here and return model errors without calling the
                // service.
                if (!ModelState.IsValid)
                    return Json(new { success = false, errors = GetModelError() });

                DateTime Date = GetClientDateTime(DateTime.UtcNow);


                WebApiResponse<CurrencyModel> response;

                // A set CurrencyCode marks the record as existing and is used as the key for
                // EditCurrency. A null CurrencyCode routes to AddCurrency.
                if (model.CurrencyCode != null)
                {
                    response = await _apiPayrollService.EditCurrency(model, model.CurrencyCode);
                }
                else
                {
                    response = await _apiPayrollService.AddCurrency(model);
                }
                // Only the priorityExist failure is returned as a localized CommonRes message.
                // Other failures go to ResponseFailedMessage with the status code.
                if (!response.IsSucceded && response.Message== "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return response.IsSucceded ? Json(new { success = true, messages = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

                }
            }
            catch (Exception e)
            {
                // Exceptions from the save path are logged, and the method then returns the
                // general-error JSON below.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Currency  Error", false);
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(byte id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.CurrencyDelete))
                return View(UnAuthorized);
            try
            {
                WebApiResponse<bool> response;

                // The id is a byte, so only values from 0 to 255 can be bound and passed to
                // RemoveCurrency.
                response = await _apiPayrollService.RemoveCurrency(id);

                // Success returns DeleteSuccess. Failure passes the service's message and status
                // code, resolved through OrganizationCategoryRes.
                return response.IsSucceded ? Json(new { success = true, messages = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);


            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Currency   Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        // GET: Currency/GetCurrencys
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetCurrencys()
        {
            // With a 60-second output cache, edits or deletions may not show in this list until
            // the cache expires.
            var response = await _apiPayrollService.GetCurrencyList();

            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }

}
