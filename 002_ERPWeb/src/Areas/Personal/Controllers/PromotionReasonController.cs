/*
 * Handles promotion reason records in the Personal area by passing each request to
 * IApiPersonalService and returning its answer as a view, partial view or JSON. Index renders the
 * page, and PromotionReason_Read supplies the paged grid. The GET Save returns a blank form for
 * adding or a loaded form for editing. The POST Save decides between add and edit from the
 * record's code, Delete removes by id, and GetPromotionReason returns the list with a 60 second
 * output cache. The injected service is the only shared state, and each privilege check runs
 * before it is called.
 */
using BLL.Base;
using ERPWeb.Areas.Personal.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Kendo.Mvc.UI.Extensions;
using System;
using Models.Base;
using SSTArchitectureBase.Paging;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Personal;
using Models.Personal.Resources;
using Models.Recruitment;
using Models.Common;
using System.Web.Mvc;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class PromotionReasonController : BaseController
    {
        /// <summary>
        /// Injected API client through which every action reaches the data.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public PromotionReasonController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Uses the base controller's CheckAuthorization with the read privilege code.
            if (!CheckAuthorization((int)PersonalPrivileges.PromotionReasonReadPrivilegeCode)) return View(UnAuthorized);
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PromotionReason_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Copies the Kendo grid request into the search model's paging request so one object
            // carries the whole query.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.PromotionReason_Read(searchModel);
            // A null payload falls back to an empty paging result, keeping the grid response well
            // formed.
            var result = response.Response ?? new PagingResult<PromotionReasonModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Edit and add are guarded separately: Save(7) requires the edit privilege, Save() the
            // add privilege.
            var privilegeCode = id.HasValue ? PersonalPrivileges.PromotionReasonEditPrivilegeCode : PersonalPrivileges.PromotionReasonAddPrivilegeCode;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            // No id means a new reason, so a blank model is rendered without a service call.
            if (!id.HasValue) return PartialView(new PromotionReasonModel());

            var response = await _apiPersonlaService.GetPromotionReason(id);
            // A failed fetch returns the service's message and status code instead of the partial
            // view.
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) : PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PromotionReasonModel model)
        {
            // Saving checks its own privilege, apart from the add or edit check made when the form
            // was opened.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.PromotionReasonSavePrivilegeCode)) return View(UnAuthorized);
            try
            {
                // Returns the model errors as JSON and stops before the service when validation
                // fails.
                if (!ModelState.IsValid) return Json(new { valid = false, messages = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                // A set PromotionReasonCode edits the record under that code; a null code creates
                // a new one.
                var response = model.PromotionReasonCode != null ? await _apiPersonlaService.EditPromotionReason(model, model.PromotionReasonCode) : await _apiPersonlaService.AddPromotionReason(model);

                // "priorityExist" is treated as a validation message resolved from CommonRes, not
                // as a general failure.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new
                    {
                        valid = false,
                        messages = ResourceMessage<CommonRes>(response.Message)
                    }, JsonRequestBehavior.AllowGet);
                }

                // Success returns the save message; any other failure passes the service's message
                // and status code through ResponseFailedMessage.
                return response.IsSucceded ? Json(new { valid = true, messages = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Exceptions are logged with this category, then the general error below is
                // returned.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Promotion Reason  Error", false);
            }
            return Json(new { valid = false, messages = ValidationMessageRes.GeneralError });
        }

        [HttpPost]//Delete 
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.PromotionReasonDeletePrivilegeCode)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemovePromotionReason(id);
                // A failed delete resolves its message through OrganizationCategoryRes.
                return response.IsSucceded ? Json(new { valid = true, messages = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Promotion Reason   Error", false);
            }
            return Json(new { valid = false, messages = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The 60 second output cache means a change may not appear here until the cached result
        /// expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetPromotionReason()
        {
            var response = await _apiPersonlaService.GetPromotionReasonList();
            // The payload is handed on without a null fallback.
            IList<PromotionReasonModel> result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
