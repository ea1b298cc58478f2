/*
 * Drives the pension screen: Index loads the basis list into ViewBag for the page, a Kendo grid
 * reads pages, a partial form creates or edits a pension, and the save and delete endpoints answer
 * with JSON. Each action calls the injected IApiPayrollService and maps its WebApiResponse to a
 * view, or to JSON carrying IsSucceded and Message. Two cached endpoints return the full pension
 * list and the basis list for client-side lookups.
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
    public class PensionController : BaseController
    {
        private readonly IApiPayrollService _apiPayrollService;
        public PensionController(IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;
        }


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // The view privilege is checked before the basis list is fetched, so an unauthorized
            // request makes no service call.
            if (!CheckAuthorization((int)PersonalPrivileges.PensionView)) return View(UnAuthorized);

            var GetBasis = await _apiPayrollService.GetBasisList();
            // The basis list payload is exposed to the view as ViewBag.Basis.
            ViewBag.Basis = GetBasis.Response;

            return View();
        }



        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Pension_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's paging request is converted and set on the search model before the read.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPayrollService.Pension_Read(searchModel);
            var result = response.Response;
            // A null payload is swapped for an empty paging result, so the grid always gets a
            // well-formed result.
            if (result is null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<PensionModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Whether an id is supplied decides between the create privilege and the edit
            // privilege.
            var privilegeCode = id is null ? PersonalPrivileges.PensionCreate : PersonalPrivileges.PensionEdit;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode)) return View(UnAuthorized);

            
            if (id is null)
            {
                // A new pension form starts with the next serial from the service, converted to a
                // string.
                var Serial = await _apiPayrollService.GetNextSerialPension();

                PensionModel PensionModel = new PensionModel();
                PensionModel.Serial = Serial.Response.ToString();

                return PartialView(PensionModel);
            }
            var response = await _apiPayrollService.GetPension(id);
            // An existing pension is loaded and shown in the same partial view; a failed load goes
            // to the shared failure response.
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) : PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PensionModel model)
        {

           if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.PensionSave)) return View(UnAuthorized);

            try
            {
                // Invalid form data is answered as JSON with the model errors before any service
                // call.
                if (!ModelState.IsValid) return Json(new { IsSucceded = false, Message = GetModelError() });


                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                WebApiResponse<PensionModel> response;

                // A null PensionCode means a new pension to add; otherwise the code is the key of
                // the pension to edit.
                if (model.PensionCode != null)
                {
                    response = await _apiPayrollService.EditPension(model, model.PensionCode);
                }
                else
                {
                    response = await _apiPayrollService.AddPension(model);
                }
                // The "priorityExist" failure is handled before the general one, so its text is
                // looked up in the common resources.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { IsSucceded = false, Message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // After logging, the exception is dropped and the general error JSON below is
                // returned.
                WriteLog(ex.ToString(), LogCategory.Error, "Save Pension  Error", try_catch_save: false);
            }

            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.PensionDelete)) return View(UnAuthorized);

            try
            {
                var response = await _apiPayrollService.RemovePension(id);
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Error, "Delete Pension   Error", try_catch_save: false);
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The list is cached for 60 seconds, so it may not show changes made in that window.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetPensions()
        {
            var response = await _apiPayrollService.GetPensionList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This serves the same basis list that Index loads, also cached for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetBasisList()
        {
            var response = await _apiPayrollService.GetBasisList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
