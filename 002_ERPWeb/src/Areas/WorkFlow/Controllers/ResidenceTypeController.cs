/*
 * Serves the residence type screens of the WorkFlow area by sending every read and write to the
 * injected IApiWorkFlowService instead of using repositories. Index renders the page and
 * ResidenceType_Read feeds its Kendo grid. The GET Save prepares the form, and the POST Save and
 * Delete write changes back; both turn the service's IsSucceded and Message into a { Status,
 * Message } JSON object. The three Get... actions return lists for lookups, and the last one
 * reshapes them into LookUpModel items.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ResidenceTypeController : BaseController
    {
        /// <summary>
        /// Set once by the constructor and shared by every action, since all data passes through
        /// it.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;
        public ResidenceTypeController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
        }

        // GET: WorkFlow/ResidenceType
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        // GET: WorkFlow/ResidenceType/ResidenceType_Read
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> ResidenceType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The quick-search filter goes to the service, and ToDataSourceResult then applies the
            // grid's paging, sorting and filtering in memory to the returned list.
            var response = await _apiWFService.GetResidenceType_Read(search);
            List<ResidenceTypeModel> result = response.Response;

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(int? id)
        {
            // Read before the branch so either path stamps the same value, which GetClientDateTime
            // derives from the current UTC time.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ResidenceTypeModel residenceType;
            // A present id means editing: the stored record is fetched and stamped as modified by
            // the current user. Otherwise a blank model is stamped as created, so the form posts
            // back with its audit fields already filled.
            if (id != null)
            {
                var respnse = await _apiWFService.GetResidenceType(id.Value);
                residenceType = respnse.Response;
                residenceType.ModifiedBy = CurrentUser.UserCode;
                residenceType.ModificationDate = clientDateTime;
            }
            else
            {
                residenceType = new ResidenceTypeModel();
                residenceType.CreationDate = clientDateTime;
                residenceType.CreatedBy = CurrentUser.UserCode;
            }

            // Ajax calls get the bare partial and plain navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(residenceType);
            else
                return View(residenceType);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Save(ResidenceTypeModel residenceType)
        {

            // Validation errors return before any service call, in the same Status/Message shape
            // as the other outcomes.
            if (ModelState.IsValid == false)
            {
                return Json(new { Status = false, Message = GetModelError() });
            }

            bool status;
            string message;

            try
            {

                // The key decides the operation: a non-null ResidenceTypeCode updates that record,
                // and null adds a new one.
                if (residenceType.ResidenceTypeCode != null)
                {
                    var response = await _apiWFService.EditResidenceType(residenceType, residenceType.ResidenceTypeCode.GetValueOrDefault());
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {

                    // Records added from this screen are always marked editable.
                    residenceType.IsEditable = true;
                    var response = await _apiWFService.AddResidenceType(residenceType);
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // A message from the service is kept; only an empty one is replaced by the generic
                // text. For example, a failed add with no message returns SaveFailed.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
                }

            }
            catch (Exception ex)
            {
                // Any exception from the service call is logged, and the client receives only
                // GeneralError with Status false.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save residence Type Error", false);
                status = false;
                message = ValidationMessageRes.GeneralError;
            }
            return Json(new { Status = status, Message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            try
            {
                var response = await _apiWFService.RemoveResidenceType(id);
                status = response.IsSucceded;
                message = response.Message;

                // Same rule as Save: the service's message is kept unless it is empty, in which
                // case DeleteSuccess or DeleteFailed fills in.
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

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Residence Type Error", false);
                status = false;
                message = ValidationMessageRes.GeneralError;

            }
            return Json(new { Status = status, Message = message });
        }

        public async System.Threading.Tasks.Task<JsonResult> GetResidenceTypes(bool isEditable = false)
        {
            // isEditable defaults to false when the request omits it, so a bare call returns the
            // service's result for false.
            var response = await _apiWFService.GetResidenceTypeIsEditable(isEditable);
            IList<ResidenceTypeModel> result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> GetResidenceTypesThatHaveDifferentTrack(bool haveDifferentTrack = true)
        {
            var response = await _apiWFService.GetResidenceTypesThatHaveDifferentTrack(haveDifferentTrack);
            IList<ResidenceTypeModel> result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<JsonResult> GetResidenceTypesForTrack()
        {
            // Always asks for types that have a different track, then projects each one to
            // LookUpModel. ResidenceTypeCode.Value throws for any returned item without a code.
            var response = await _apiWFService.GetResidenceTypesThatHaveDifferentTrack(true);

            var result = response.Response.Select(x => new LookUpModel
            {
                LookupCode = x.ResidenceTypeCode.Value,
                Arabic_Name = x.Arabic_Name,
                Name = x.Name
            }).ToList();

            return Json(result, JsonRequestBehavior.AllowGet);

        }
    }
}
