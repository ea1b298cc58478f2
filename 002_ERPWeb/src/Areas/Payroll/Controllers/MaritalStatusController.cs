/*
 * Backs the marital status screen with a grid read, a shared create/edit partial form, a save
 * endpoint, a delete endpoint and a cached list. Each action forwards to the injected
 * IApiPayrollService and maps its WebApiResponse onto a view, or onto JSON carrying IsSucceded and
 * Message. Records are keyed by byte, so ids run from 0 to 255, and each guarded action checks its
 * privilege before calling the service.
 */
using BLL.Base;
using ERPWeb.Areas.Payroll.IServices;
using Models.Base;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Payroll;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using static BLL.Base.LogInterface;
using SST.Integration.Dto;
using ERPWeb.Helper;
using ERPWeb.Helper;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class MaritalStatusController : BaseController
    {
        private readonly IApiPayrollService _apiPayrollService;
        public MaritalStatusController(IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)PersonalPrivileges.MaritalStatusView)) return View(UnAuthorized);
            return View();
        }



        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MaritalStatus_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's DataSourceRequest is turned into the service's paging request and stored
            // on the search model before the read.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPayrollService.MaritalStatus_Read(searchModel);
            var result = response.Response;
            // When the service returns no payload, the grid still receives a valid, empty result.
            if (result is null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<MaritalStatusModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(byte? id)
        {
            // Create and edit share this action, so the required privilege is chosen by whether an
            // id was supplied.
            var privilegeCode = id is null ? PersonalPrivileges.MaritalStatusCreate : PersonalPrivileges.MaritalStatusEdit;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);

            
            if (id is null)
            {
                // A new record starts with the next serial reported by the service, stored on the
                // model as a string.
                var Serial = await _apiPayrollService.GetNextSerialMaritalStatus();

                MaritalStatusModel MaritalStatusModel = new MaritalStatusModel();
                MaritalStatusModel.Serial = Serial.Response.ToString();

                return PartialView(MaritalStatusModel);
            }
            var response = await _apiPayrollService.GetMaritalStatus(id);
            // On success the existing record is rendered with the same partial view used for
            // creation.
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) : PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MaritalStatusModel model)
        {

           if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.MaritalStatusSave)) return View(UnAuthorized);

            try
            {
                // Invalid input is answered as JSON with the model errors, and no service call is
                // made.
                if (!ModelState.IsValid) return Json(new { IsSucceded = false, Message = GetModelError() });


                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                WebApiResponse<MaritalStatusModel> response;

                // A null MaritalCode sends the model to add; any other value is used as the key of
                // the record to edit.
                if (model.MaritalCode != null)
                {
                    response = await _apiPayrollService.EditMaritalStatus(model, model.MaritalCode);
                }
                else
                {
                    response = await _apiPayrollService.AddMaritalStatus(model);
                }
                // "priorityExist" gets its own branch before the generic failure, so the message
                // is looked up in the common resources and returned as JSON.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { IsSucceded = false, Message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Logging here swallows the exception; the method then returns the general error
                // JSON.
                WriteLog(ex.ToString(), LogCategory.Error, "Save Marital Status  Error", try_catch_save: false);
            }

            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(byte id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.MaritalStatusDelete)) return View(UnAuthorized);

            try
            {
                var response = await _apiPayrollService.RemoveMaritalStatus(id);
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Marital Status   Error", try_catch_save: false);
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Output caching holds this list for 60 seconds, so recent saves or deletes may be missing
        /// from it until then.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetMaritalStatuss()
        {
            var response = await _apiPayrollService.GetMaritalStatusList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
