/*
 * Serves the monthly-effect-type screens by passing requests to the injected workflow API service.
 * Index loads factor types and band-salary entries and puts them on ViewBag for the page, with
 * band labels in the current language. The grid read loads the list and applies the grid's paging,
 * sorting and filtering to it in memory. Save and Delete report results as a JSON Status/Message
 * pair, and exceptions are logged and answered with a general error. The remaining actions return
 * lookup lists as raw JSON for other screens.
 */
using BLL.Base;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.BasicData.Resources;
using Models.Base.Resources;
using Models.WorkFlow;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Linq;
using System.Collections.Generic;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MonthlyEffectTypeController : BaseController
    {
        #region fields

        /// <summary>
        /// Workflow API client, injected through the constructor and used by every action.
        /// </summary>
        private readonly IApiWorkFlowService _apiWfService;

        #endregion

        #region Constractor

        public MonthlyEffectTypeController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }
        #endregion

        #region Methods

        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var response = await _apiWfService.GetFactorTypeAndBandSalary();
            var result = response.Response;

            // Each band becomes a lookup whose label joins code and name, e.g. code 5 with name
            // "Basic" gives "5 - Basic", using the Arabic name when the current language is
            // Arabic. The null-conditional access leaves ViewBag.AllBandSalary null when the
            // response or its BandSalary is missing.
            ViewBag.AllBandSalary = result?.BandSalary?.Select(p => new
            LookupModel()
            {
                LookupCode = p.BandCode,
                LookupName = p.BandCode + " - " + (CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name)
            });

            // Passed through unchanged; null when the service returned no response.
            ViewBag.FactorTypes = result?.FactorType;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MonthlyEffectType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The search model is sent without a paging request; the grid request is applied
            // afterwards instead.
            var response = await _apiWfService.GetMonthlyEffectType_Read(search);
            var result = response.Response;

            // ToDataSourceResult applies the grid's paging, sorting and filtering to the whole
            // list already loaded in memory.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            MonthlyEffectTypeApiModel model;
            if (id != null)
            {
                // id ?? default only unwraps the nullable, since id was already checked for null.
                var response = await _apiWfService.GetMonthlyEffectType(id ?? default);
                model = response.Response;
            }
            else
            {
                model = new MonthlyEffectTypeApiModel();
            }

            // Ajax requests get the partial view for a popup; a direct visit gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MonthlyEffectTypeApiModel model)
        {
            // Validation runs before the try block, so invalid input returns the model errors
            // without any service call.
            if (!ModelState.IsValid)
            {
                return Json(new { Status = false, Message = GetModelError() });
            }

            try
            {
                bool status = default;
                string message = default;
                // A non-null MonthlyEffectTypeCode means an existing record is edited; null means
                // a new one is added.
                if (model.MonthlyEffectTypeCode != null)
                {
                    var response = await _apiWfService.EditMonthlyEffectType(model, model.MonthlyEffectTypeCode);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWfService.AddMonthlyEffectType(model); ;
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // The service message is replaced by a fixed success or failure text, so any
                // detail from the service is not passed to the client.
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Monthly Effect  Type Error", false);
            }
            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Unlike Save, Delete keeps the service message and uses the resource texts only
                // when that message is null or empty.
                var response = await _apiWfService.RemoveMonthlyEffectType(id);
                string message = response.Message;
                bool status = response.IsSucceded;
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message;
                }

                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Monthly Effect Type  Error", false);
            }
            // Reached only after an exception was caught and logged.
            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }

        public async Task<JsonResult> GetMonthlyEffectType()
        {
            var response = await _apiWfService.GetMonthlyEffectType();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetMonthlyEffectTypeByRequestType(int requestTypeId)
        {
            SST.Integration.Dto.WebApiResponse<IList<MonthlyEffectTypeApiModel>> response = await _apiWfService.GetMonthlyEffectTypeByRequestType(requestTypeId);
            IList<MonthlyEffectTypeApiModel> result = response.Response;
            // A null list becomes an empty one, so the client always receives a JSON array.
            result = result ?? new List<MonthlyEffectTypeApiModel>();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetMonthlyEffectTypeRequest()
        {
            var response = await _apiWfService.GetMonthlyEffectTypeRequest();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetMonthlyEffectTypeRequestWithOutClosing()
        {
            var response = await _apiWfService.GetMonthlyEffectTypeRequestWithOutClosing();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetMonthlyEffectTypeRequestWorkingHours()
        {
            // Same service call as GetMonthlyEffectTypeByRequestType with a fixed request-type id,
            // but here a null Response is returned as is.
            var response = await _apiWfService.GetMonthlyEffectTypeByRequestType(27);
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetAllBandSalaryWithoutFilter()
        {
            // Returns the whole factor-type and band-salary response unfiltered, whereas Index
            // reshapes the bands into labelled lookups.
            var response = await _apiWfService.GetFactorTypeAndBandSalary();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
