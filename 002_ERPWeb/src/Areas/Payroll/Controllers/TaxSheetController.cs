/*
 * Handles the payroll tax sheet screens: an Index page that also loads the sheet template lookup,
 * a Kendo grid read, an add/edit dialog, save and delete posts, and two cached JSON lookups. Each
 * action other than the lookups checks a PersonalPrivileges code and returns the UnAuthorized view
 * if it fails. Data flows through the injected payroll API service, which wraps results with
 * IsSucceded, Message, StatusCode and Response. Unlike the bank and currency screens, tax sheet
 * ids are int. The GET Save prepares the dialog, and the POST Save decides add or edit from
 * TaxSheetCode.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Helper;
using ERPWeb.Controllers;
using Models.BasicData.Resources;
using Models.Base.Resources;
using Models.Payroll;
using System.Threading.Tasks;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using Models.Base;
using BLL.Common;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class TaxSheetController : BaseController
    {
        /// <summary>
        /// Set by the constructor and used by every action for all tax sheet data.
        /// </summary>
        readonly IServices.IApiPayrollService _apiPayrollService;
        public TaxSheetController(IServices.IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            if (!CheckAuthorization((int)PersonalPrivileges.TaxSheet))
                return View(UnAuthorized);

            // The template lookup is awaited before the view renders, so the page gets it in
            // ViewBag.SheetTemplate without a separate request.
            var GetSheetTemplate = await _apiPayrollService.GetTaxSheetTemplate();

            // Only the payload is stored. If the service fails, the view receives whatever
            // Response holds, possibly null.
            ViewBag.SheetTemplate = GetSheetTemplate.Response;

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> TaxSheet_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Attaches the converted grid paging request to the search model that the service call
            // takes.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiPayrollService.TaxSheet_Read(searchModel);

            var result = response.Response;
            // A null result is replaced by an empty paging result, so the grid still gets a valid,
            // empty data set.
            if (result == null)
            {
                result = new PagingResult<TaxSheetModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            
            // A missing id checks the add privilege, and a present id checks the edit privilege.
            var privilegeCode = id.HasValue ? PersonalPrivileges.TaxSheetEdit : PersonalPrivileges.TaxSheetAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            // For a new sheet, the next serial is fetched and shown in a fresh model. The record
            // is stored only by the POST Save.
            if (!id.HasValue)
            {
                var Serial = await _apiPayrollService.GetNextSerialTaxSheet();

                TaxSheetModel TaxSheetModel = new TaxSheetModel();
                TaxSheetModel.Serial = Serial.Response.ToString();
                return PartialView(TaxSheetModel);
            }
            var response = await _apiPayrollService.GetTaxSheet(id);

            // If the existing sheet cannot be loaded, the service's message and status code are
            // returned instead of the dialog.
            if (!response.IsSucceded)
            {
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }

            return PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(TaxSheetModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.TaxSheetSave))
                return View(UnAuthorized);
            try
            {
                // Model validation errors go back to the client before any service call.
                if (!ModelState.IsValid)
                    return Json(new { success = false, errors = GetModelError() });

                DateTime Date = GetClientDateTime(DateTime.UtcNow);


                WebApiResponse<TaxSheetModel> response;

                // A non-null TaxSheetCode means an edit keyed by that code. A null TaxSheetCode
                // means an add.
                if (model.TaxSheetCode != null)
                {
                    response = await _apiPayrollService.EditTaxSheet(model, model.TaxSheetCode);
                }
                else
                {
                    response = await _apiPayrollService.AddTaxSheet(model);
                }

                // The priorityExist failure is returned as a localized CommonRes message in a
                // success=false JSON. All other failures go through ResponseFailedMessage with the
                // status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return response.IsSucceded ? Json(new { success = true, messages = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
                
            }
            catch (Exception e)
            {
                // Exceptions are logged under a tax sheet save category, and execution continues
                // to the general-error JSON.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Tax Sheet  Error", false);
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.TaxSheetDelete))
                return View(UnAuthorized);
            try
            {
                WebApiResponse<bool> response;
                response = await _apiPayrollService.RemoveTaxSheet(id);
                // Success returns DeleteSuccess. Failure passes the service's message and status
                // code, resolved through OrganizationCategoryRes.
                return response.IsSucceded ? Json(new { success = true, messages = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Exceptions are logged, and the request then ends with the general-error JSON
                // below.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Tax Sheet   Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        // GET: TaxSheet/GetTaxSheets
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetTaxSheets()
        {
            // The output is cached for 60 seconds, so saved or deleted sheets can take up to a
            // minute to show here.
            var response = await _apiPayrollService.GetTaxSheetList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }


        // GET: TaxSheet/GetTaxSheetTemplate
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetTaxSheetTemplate()
        {
            // Serves the same template lookup that Index puts in ViewBag, as a JSON list of
            // LookupModel entries that is also cached for 60 seconds.
            var response = await _apiPayrollService.GetTaxSheetTemplate();
            IList<LookupModel> result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
