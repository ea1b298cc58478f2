/*
 * Manages payroll groups through the web UI: a paged grid read, a partial form for creating or
 * editing, a save that adds or updates, a delete, and a cached list of all groups. Each action
 * calls one method of the injected IApiPayrollService and shapes its WebApiResponse as a view or
 * as JSON with IsSucceded and Message. The GET Save and POST Save form a pair: the form built by
 * the first is posted to the second, which chooses between add and edit by the group code on the
 * model.
 */
using BLL.Base;
using ERPWeb.Areas.Payroll.IServices;
using Models.Base;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Common;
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
    public class PayrollGroupController : BaseController
    {
        private readonly IApiPayrollService _apiPayrollService;
        public PayrollGroupController(IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)PersonalPrivileges.PayrollGroupView)) return View(UnAuthorized);
            return View();
        }



        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PayrollGroup_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Paging information from the Kendo grid is copied onto the search model in the
            // service's format.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPayrollService.PayrollGroup_Read(searchModel);
            var result = response.Response;
            // A missing payload becomes an empty paging result, so the JSON sent to the grid is
            // never built from null.
            if (result is null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<PayrollGroupModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The privilege depends on the mode: a missing id selects create, and a supplied id
            // selects edit.
            var privilegeCode = id is null ? PersonalPrivileges.PayrollGroupCreate : PersonalPrivileges.PayrollGroupEdit;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);



            if (id is null)
            {
                // The serial for a new group is fetched from the service and shown on the form as
                // text.
                var Serial = await _apiPayrollService.GetNextSerialPayrollGroup();

                PayrollGroupModel PayrollGroupModel = new PayrollGroupModel();
                PayrollGroupModel.Serial = Serial.Response.ToString();

                return PartialView(PayrollGroupModel);
            }
            var response = await _apiPayrollService.GetPayrollGroup(id);
            // Failures go to the shared failure response; successes render the loaded group in the
            // form.
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) : PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PayrollGroupModel model)
        {

            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.PayrollGroupSave)) return View(UnAuthorized);

            try
            {
                // Model validation runs before the service is called, and errors come back as
                // JSON.
                if (!ModelState.IsValid) return Json(new { IsSucceded = false, Message = GetModelError() });


                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                WebApiResponse<PayrollGroupModel> response;

                // The group code is null for a new group, so its presence picks edit, and it is
                // passed along as the key.
                if (model.PayrollGroupCode != null)
                {
                    response = await _apiPayrollService.EditPayrollGroup(model, model.PayrollGroupCode);
                }
                else
                {
                    response = await _apiPayrollService.AddPayrollGroup(model);
                }
                // The "priorityExist" message is matched first, so it is shown from the common
                // resources rather than through the generic failure path.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { IsSucceded = false, Message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is logged, and control then reaches the general error JSON after
                // the catch.
                WriteLog(ex.ToString(), LogCategory.Error, "Save Payroll Group  Error", try_catch_save: false);
            }

            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.PayrollGroupDelete)) return View(UnAuthorized);

            try
            {
                var response = await _apiPayrollService.RemovePayrollGroup(id);
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Payroll Group   Error", try_catch_save: false);
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Responses are cached for 60 seconds, so this list can lag behind saves and deletes by up
        /// to that long.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetPayrollGroups()
        {
            var response = await _apiPayrollService.GetPayrollGroupList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
