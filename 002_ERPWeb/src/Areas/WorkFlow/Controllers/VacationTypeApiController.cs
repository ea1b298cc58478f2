/*
 * Backs the vacation type settings page and its lookups by forwarding each request to the injected
 * workflow API service and returning the result as JSON or as a partial view. Index and
 * GetVacationType fill the same three ViewBag dropdown sources, because the page and the
 * _VacationType partial both need them. Edit saves a whole posted list and EditSingle saves one
 * model. Both map the outcome to a fixed SaveSuccess, SaveFailed or GeneralError message and never
 * pass on the service's own text. The two name-list lookups are output-cached for 60 seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.WorkFlow;
using Models.Base;
using Models.Base.Resources;
using Kendo.Mvc.UI;
using System.Net.Http;
using System.Net.Http.Headers;
using Kendo.Mvc.Extensions;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class VacationTypeApiController : ERPWeb.Controllers.BaseController
	{
        #region - Private Properties -

        private readonly IApiWorkFlowService _apiWfService;

        #endregion

        #region - Constructors -

        public VacationTypeApiController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        #endregion

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // These lists supply the gender, repeat-type and yearly-calculation dropdowns.
            // GetVacationType sets the same three for the partial view.
            ViewBag.Gender = ERPWeb.Helper.CommonHelper.GetGender();
            ViewBag.RepeatVacationType = ERPWeb.Helper.CommonHelper.GetRepeatVacationType();
            ViewBag.CalcVacationYearlyFrom = ERPWeb.Helper.CommonHelper.GetCalcVacationYearlyFrom();

            return View();
        }

        public async Task<ActionResult> VacationType_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            var response = await _apiWfService.GetSearchVacationType(searchModel);
            var result = response.Response;

            // A null payload becomes an empty list. The list is serialized as a plain array
            // without ToDataSourceResult, so the grid request's paging and sorting are not applied
            // on the server here.
            if (result == null)
                result = new List<VacationTypeSettingModel>();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "VacationTypeList", JsonDataType = typeof(List<VacationTypeSettingModel>))]
        public async Task<ActionResult> Edit(List<VacationTypeSettingModel> VacationTypeList)
        {
            // Both variables are assigned on the success, failure and exception paths, so they are
            // definitely assigned before the JSON return.
            bool status;
            string message;
            try
            {
                var response = await _apiWfService.EditVacationType(VacationTypeList);
                var result = response.Response;
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    // Any unsuccessful response maps to SaveFailed. The service's own message and
                    // status code are dropped.
                    message = ValidationMessageRes.SaveFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Vacation Type Error", false);
            }
            return Json(new
            {
                Status = status,
                Message = message
            });
        }

        [System.Web.Mvc.HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> EditSingle(VacationTypeSettingModel vacationType)
        {
            bool status;
            string message;
            try
            {
                // The model's own VacationCode is passed as the key, so the record updated is
                // whichever code the posted model carries.
                var response = await _apiWfService.EditVacationTypeSingle(vacationType, vacationType.VacationCode);
                var result = response.Response;
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Vacation Type Error", false);
            }
            return Json(new
            {
                Status = status,
                Message = message
            });
        }

        /// <summary>
        /// The id is a byte, so only values 0 to 255 bind. The service payload is returned as-is,
        /// with no null substitution.
        /// </summary>
        public async Task<JsonResult> GetVacationTypeInfo(byte vacationTypeId)
        {
            var response = await _apiWfService.GetVacationTypeInfo(vacationTypeId);
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetVacationType(byte vacationTypeId)
        {
            ViewBag.Gender = ERPWeb.Helper.CommonHelper.GetGender();
            ViewBag.RepeatVacationType = ERPWeb.Helper.CommonHelper.GetRepeatVacationType();
            ViewBag.CalcVacationYearlyFrom = ERPWeb.Helper.CommonHelper.GetCalcVacationYearlyFrom();
            var response = await _apiWfService.GetVacationTypeInfo(vacationTypeId);
            var result = response.Response;
            // The payload is handed to the partial without a null check, so the partial receives
            // whatever the service returned.
            return PartialView("_VacationType", result);
        }

        /// <summary>
        /// Responses are cached for 60 seconds. Changes saved through Edit or EditSingle may not
        /// appear in this list until the cached entry expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetAllVacationTypesName()
        {
            var response = await _apiWfService.GetAllVacationTypesName();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached for 60 seconds in the same way, so a recent save can likewise be missing from
        /// this list for up to a minute.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetVacationTypes()
        {
            var response = await _apiWfService.GetVacationTypeList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
