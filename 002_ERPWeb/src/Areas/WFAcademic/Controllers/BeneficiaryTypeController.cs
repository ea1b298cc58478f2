/*
 * Maintains academic beneficiary types through the injected academic workflow API service,
 * following the same request flow as the other type controllers in this area. Index returns the
 * page, AcademicBeneficiaryType_Read supplies the Kendo grid and the GET Save prepares a blank or
 * prefilled form. The POST Save and Delete send changes and reply with a success flag and a
 * message. Any failed service result is passed to ResponseFailedMessage along with its message and
 * status code, and GetAcademicBeneficiaryType returns the unpaged list.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using JetBrains.Annotations;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using BLL.Base;
using SST.Integration.Dto;
using static Models.WorkFlow.AcademicResources.AcademicCommonRes;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using static Models.Base.Resources.ValidationMessageRes;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class BeneficiaryTypeController : BaseController
    {
        /// <summary>
        /// Every read and write of beneficiary types in this controller goes through this service.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public BeneficiaryTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public ActionResult Index()
        {
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicBeneficiaryType_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicBeneficiaryType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            // The grid request's paging, sorting and filtering are applied in memory to the whole
            // list returned by the service. AllowGet lets MVC send JSON in reply to a GET.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicBeneficiaryTypeModel model;
            // Without an id the form starts from an empty model for adding. With one, the stored
            // record is fetched, and a failed fetch ends the action with the failure result.
            if (id.HasValue)
            {
                var response = await _apiWorkFlowAcademicService.GetAcademicBeneficiaryType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                model = response.Response;

            }
            else
            {
                model = new AcademicBeneficiaryTypeModel();
            }
            // A partial view is returned for Ajax calls and a full page otherwise.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicBeneficiaryTypeModel model)
        {
            // Model validation is checked first, so an invalid form never triggers an add or edit.
            if (!ModelState.IsValid)
                return Json(new
                {
                    success = false,
                    message = GetModelError()
                });

            try
            {
                // The code on the posted model picks the call: with code 3 the record 3 is edited,
                // and without a code a new beneficiary type is added.
                if (model.BeneficiaryTypeCode.HasValue)
                {
                    //Edit
                    var response = await _apiWorkFlowAcademicService.EditAcademicBeneficiaryType(model, model.BeneficiaryTypeCode);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    //Add
                    var response = await _apiWorkFlowAcademicService.AddAcademicBeneficiaryType(model);
                    return response.IsSucceded ? Json(new { success = true, message = SaveSuccess }) :
                        ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Beneficiary Type Error");
            }
            // Only exceptions lead here, because both branches of the try return. The error is
            // logged and the caller gets the general error text.
            return Json(new { success = false, message = GeneralError });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A failed removal returns the service's message and status; a thrown exception is
                // logged and answered with the general error below.
                var response = await _apiWorkFlowAcademicService.RemoveAcademicBeneficiaryType(id);
                return response.IsSucceded ? Json(new { success = true, message = DeleteSuccess }) :
                    ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete  Beneficiary Type Error");
            }
            return Json(new { success = false, message = GeneralError });
        }

        /// <summary>
        /// Responses are cached for 60 seconds, so a save or delete may not appear here until that
        /// time has passed.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicBeneficiaryType()
        {
            var response = await _apiWorkFlowAcademicService.GetAcademicBeneficiaryType();
            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
