/*
 * Serves the financial payment type screens: a Kendo grid page, a create/edit form, save and
 * delete endpoints, and JSON lists for other pages. Every data operation goes through the injected
 * workflow API service, and the controller keeps no state beyond that service. The GET Save builds
 * the form model, either loading an existing record and stamping its modification fields or
 * creating a blank one stamped with creation fields. The posted form returns to the POST Save,
 * which edits or adds depending on whether the code is set. Save and delete both answer with a {
 * Success, ex } JSON object.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FinancialPaymentTypeController : BaseController
    {
        // GET: WorkFlow/FinancialPaymentType
        #region Members

        private readonly IApiWorkFlowService _apiWfService;
        #endregion

        #region Constructors
        public FinancialPaymentTypeController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }
        #endregion

        #region Pages
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The API returns the whole list matching the quick-search model, and Kendo's
        /// ToDataSourceResult then applies the grid's paging, sorting and filtering in memory.
        /// AllowGet is needed because MVC otherwise refuses JSON on GET requests.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FinancialPaymentType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            WebApiResponse<List<FinancialPaymentTypeModel>> response = await _apiWfService.GetFinancialPaymentType_Read(search);

            var result = response.Response;

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// this action for add and edit 
        /// This function retrieves a 
        /// financial payment type by its ID and updates its modification 
        /// details with the current user information and client date/time. 
        /// If the ID is not provided, a new financial payment type is created with its creation details.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The same converted timestamp is used for both the creation and the modification
            // stamps, so one request never mixes two times.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            FinancialPaymentTypeModel FinancialPaymentType;

            // An id means edit: the record is loaded and only its modification fields are set.
            // Without an id, a new model carries only the creation fields.
            if (id.HasValue)
            {
                var response = await _apiWfService.GetFinancialPaymentType(id.Value);

                FinancialPaymentType = response.Response;

                FinancialPaymentType.ModifiedBy = CurrentUser.UserCode;
                FinancialPaymentType.ModificationDate = clientDateTime;
            }
            else
            {
                FinancialPaymentType = new FinancialPaymentTypeModel();
                FinancialPaymentType.CreationDate = clientDateTime;
                FinancialPaymentType.CreatedBy = CurrentUser.UserCode;


            }


            // Ajax callers get a partial view so the form can be placed inside the calling page;
            // direct navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(FinancialPaymentType);
            else
                return View(FinancialPaymentType);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(FinancialPaymentTypeModel FinancialPaymentType)
        {

            // Invalid input returns early, before any API call, with GetModelError's text in ex.
            if (!ModelState.IsValid) return Json(new { Success = false, ex = GetModelError() });

            try
            {


                bool status = false;
                string message = "";
                // A posted code means the record exists, so it is edited under that code; a null
                // code sends the model to add.
                if (FinancialPaymentType.FinancialPaymentTypeCode != null)
                {
                    var response = await _apiWfService.EditFinancialPaymentType(FinancialPaymentType, FinancialPaymentType.FinancialPaymentTypeCode.Value);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWfService.AddFinancialPaymentType(FinancialPaymentType);
                    status = response.IsSucceded;
                    message = response.Message;
                }


                // The API's own message is replaced here, so the client always sees the generic
                // SaveSuccess or SaveFailed resource text.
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
                return Json(new { Success = status, ex = message });
            }
            catch (Exception ex)
            {
                // After logging, execution falls through to the GeneralError response, so a failed
                // call still returns the same JSON shape.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Information, "Save Financial Payment Type Error", false);
            }
            return Json(new { Success = false, ex = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWfService.RemoveFinancialPaymentType(id);

                bool status = response.IsSucceded;
                string message = response.Message;

                // As in Save, the API message is overwritten by the DeleteSuccess or DeleteFailed
                // resource text.
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
                return Json(new { Success = status, ex = message });

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Information, "Delete Financial Payment Type Error", false);
            }
            return Json(new { Success = false, ex = ValidationMessageRes.GeneralError });
        }

        public async Task<JsonResult> GetFinancialPaymentTypes()
        {
            // Returns the API list unchanged, unlike the method below, which reshapes each item.
            var response = await _apiWfService.GetFinancialPaymentTypeLst();

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        } public async Task<JsonResult> GetFinancialPaymentTypeThatHaveDifferentTrack(bool haveDifferentTrack = true)
        {
            // haveDifferentTrack defaults to true when the query string omits it, and is passed
            // straight to the API.
            var response = await _apiWfService.GetFinancialPaymentTypeThatHaveDifferentTrack(haveDifferentTrack);

            var result = response.Response;
            // A null FinancialPaymentTypeCode becomes 0 through GetValueOrDefault, so lookup
            // entries without a code all share LookupCode 0.
            var lookUp = result.Select(s => new LookUpModel() { LookupCode = s.FinancialPaymentTypeCode.GetValueOrDefault(), Name = s.Name, Arabic_Name = s.Arabic_Name });
            // Each item is reduced to code, name and Arabic name in the LookUpModel shape.
            return Json(lookUp, JsonRequestBehavior.AllowGet);
        }
        public async Task<JsonResult> GetFinancialPaymentTypeRelated(int relatedTo)
        {
            // relatedTo is forwarded unchanged and the API's list is returned as is.
            var response = await _apiWfService.GetFinancialPaymentTypeRelated(relatedTo);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
        #endregion
}
