/*
 * Handles military records in the Personal area by passing each request to IApiPersonalService and
 * returning its answer as a view, partial view or JSON. Index renders the page, and Military_Read
 * feeds a paged grid. The GET Save builds the editor form: it fetches the next serial for a new
 * record or loads an existing record by id. The POST Save adds or edits, Delete removes, and
 * GetMilitary returns the cached full list. Every privilege check runs before any service call,
 * and a refused check returns the UnAuthorized view.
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
using System.Web.Mvc;
using System.Threading.Tasks;
using System.Collections.Generic;


namespace ERPWeb.Areas.Personal.Controllers
{
    public class MilitaryController : BaseController
    {
        /// <summary>
        /// Injected API client shared by all actions; it is the controller's only state.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public MilitaryController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Read access is checked with the inherited CheckAuthorization rather than
            // CommonHelper.
            if (!CheckAuthorization((int)PersonalPrivileges.MilitaryReadPrivilegeCode)) return View(UnAuthorized);
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Military_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Puts the grid's Kendo request into the search model as a paging request before it is
            // sent to the service.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.Military_Read(searchModel);
            // An empty paging result replaces a null payload, so the grid still gets a valid
            // object.
            var result = response.Response ?? new PagingResult<MilitaryModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Choosing the privilege by id keeps adding and editing separately controlled: no id
            // needs the add privilege, any id the edit privilege.
            var privilegeCode = id.HasValue ? PersonalPrivileges.MilitaryEditPrivilegeCode : PersonalPrivileges.MilitaryAddPrivilegeCode;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);
            if (!id.HasValue)
            {
                // Before the form for a new record is shown, the service supplies the next serial
                // number.
                var Serial = await _apiPersonlaService.GetMilitaryNextSerial();
                var militaryModel = new MilitaryModel();
                // The serial payload is converted to a string to match the model's Serial
                // property.
                militaryModel.Serial = Serial.Response.ToString();
                return PartialView(militaryModel);
            }

            var response = await _apiPersonlaService.GetMilitary(id);
            // A failed fetch returns the service's message and status code instead of the form.
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) : PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MilitaryModel model)
        {
            // Submitting requires the save privilege, checked independently of the add or edit
            // privilege used to open the form.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.MilitarySavePrivilegeCode)) return View(UnAuthorized);
            try
            {
                // Invalid input returns the collected model errors as JSON and skips the service.
                if (!ModelState.IsValid) return Json(new { valid = false, messages = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                // A null MilitaryCode sends the model to AddMilitary; any other value sends it to
                // EditMilitary together with that code.
                var response = model.MilitaryCode != null ? await _apiPersonlaService.EditMilitary(model, model.MilitaryCode) : await _apiPersonlaService.AddMilitary(model);

                // A "priorityExist" failure gets its text resolved from CommonRes and is returned
                // as a validation failure, not through ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new
                    {
                        valid = false,
                        messages = ResourceMessage<CommonRes>(response.Message)
                    }, JsonRequestBehavior.AllowGet);
                }
                // Success returns the save message; any other failure passes the service's message
                // and status code on.
                return response.IsSucceded ? Json(new { valid = true, messages = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Any exception in the block is logged under this category and then answered by
                // the general error below.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Military Error", false);
            }
            return Json(new { valid = false, messages = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.MilitaryDeletePrivilegeCode)) return View(UnAuthorized);
            try
            {
                var response = await _apiPersonlaService.RemoveMilitary(id);
                // When deletion fails, the message is resolved through OrganizationCategoryRes.
                return response.IsSucceded ? Json(new { valid = true, messages = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Military Error", false);
            }
            return Json(new { valid = false, messages = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Output caching means repeated calls within 60 seconds get the same JSON without reaching
        /// the service.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetMilitary()
        {
            var response = await _apiPersonlaService.GetMilitaryList();
            // Passed through unchanged; a null payload is not replaced.
            IList<MilitaryModel> result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
