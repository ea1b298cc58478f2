/*
 * Serves the installment type screen: a Kendo grid pages through InstallmentType_Read, the GET
 * Save loads a create or edit form as a partial view, the POST Save submits it, and Delete removes
 * a row. Each action hands the work to the injected IApiPayrollService and turns its
 * WebApiResponse into a view or a JSON object with IsSucceded and Message. Privilege checks come
 * first in every guarded action, so an unauthorized caller gets the UnAuthorized view before any
 * service call.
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
    public class InstallmentTypeController : BaseController
    {
        private readonly IApiPayrollService _apiPayrollService;
        public InstallmentTypeController(IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)PersonalPrivileges.InstallmentTypeView)) return View(UnAuthorized);
            return View();
        }



        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> InstallmentType_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Kendo's paging, sorting and filter state is converted and attached to the search
            // model, so the search text and the page go to the service in one call.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPayrollService.InstallmentType_Read(searchModel);
            var result = response.Response;
            // A null payload is replaced by an empty paging result, so the grid gets an empty data
            // set rather than null.
            if (result is null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<InstallmentTypeModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // No id means a new record and needs the create privilege; an id means editing and
            // needs the edit privilege.
            var privilegeCode = id is null ? PersonalPrivileges.InstallmentTypeCreate : PersonalPrivileges.InstallmentTypeEdit;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);

            
            if (id is null)
            {
               var Serial = await _apiPayrollService.GetNextSerialInstallmentType();
               
                InstallmentTypeModel InstallmentTypeModel = new InstallmentTypeModel();
                // The form is pre-filled with the next serial from the service as text, e.g. 15
                // becomes "15".
                InstallmentTypeModel.Serial = Serial.Response.ToString();

                return PartialView(InstallmentTypeModel);
            }
            var response = await _apiPayrollService.GetInstallmentType(id);
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) : PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(InstallmentTypeModel model)
        {

           if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.InstallmentTypeSave)) return View(UnAuthorized);

            try
            {
                if (!ModelState.IsValid) return Json(new { IsSucceded = false, Message = GetModelError() });


                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                WebApiResponse<InstallmentTypeModel> response;

                // A non-null InstallmentTypeCode marks an existing record and is also the key
                // passed to edit; a null code means the form was opened for creation.
                if (model.InstallmentTypeCode != null)
                {
                    response = await _apiPayrollService.EditInstallmentType(model, model.InstallmentTypeCode);
                }
                else
                {
                    response = await _apiPayrollService.AddInstallmentType(model);
                }
                // This case is tested before the general failure branch, so the "priorityExist"
                // key is translated from the common resources instead of going through
                // ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { IsSucceded = false, Message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions from the service calls are logged and then fall through to the
                // general error JSON below.
                WriteLog(ex.ToString(), LogCategory.Error, "Save Installment Type  Error", try_catch_save: false);
            }

            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.InstallmentTypeDelete)) return View(UnAuthorized);

            try
            {
                var response = await _apiPayrollService.RemoveInstallmentType(id);
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Installment Type   Error", try_catch_save: false);
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The response is cached for 60 seconds, so changes made through Save or Delete may not
        /// appear in this list until the cached copy expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetInstallmentTypes()
        {
            var response = await _apiPayrollService.GetInstallmentTypeList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
