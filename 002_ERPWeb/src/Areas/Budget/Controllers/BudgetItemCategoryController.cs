/*
 * Maintains budget item categories and exposes them as a plain list for other screens. The grid
 * read is paged by the API. GET Save pre-stamps audit fields on the model it shows, and POST Save
 * stamps them again before calling the API. On edit, POST Save reloads the stored record to keep
 * its creation fields; on add, it sets the creation fields. Save and Delete answer with
 * success/message JSON and log any exception.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.Budget;
using Models.Budget.Resources;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base;
using Models.Base.Resources;

namespace ERPWeb.Areas.Budget.Controllers
{
    public class BudgetItemCategoryController : BaseController
    {
        private readonly IApiBudgetService _apiBudgetService;

        public BudgetItemCategoryController(IApiBudgetService apiBudgetService)
        {
            _apiBudgetService = apiBudgetService;
        }

        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BudgetItemCategory_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Converts Kendo's paging request so that only the requested page is fetched.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<BudgetItemCategoryModel>> response = await _apiBudgetService.GetBudgetItemCategory_Read(search);
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetItemCategoryRes>(response.Message, response.StatusCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // One client-local time serves both the Gregorian and the Hijri fields.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            BudgetItemCategoryModel model;
            if (id != null)
            {
                // For an existing category, the loaded Audit is updated in place with the
                // modification fields, so the API must return it non-null.
                WebApiResponse<BudgetItemCategoryModel> response = await _apiBudgetService.GetBudgetItemCategory(id);
                if (!response.IsSucceded) return ResponseFailedMessage<BudgetItemCategoryRes>(response.Message, response.StatusCode);
                model = response.Response;
                model.Audit.ModificationDate = clientDateTime;
                model.Audit.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.Audit.ModifiedBy = CurrentUser.UserCode;
            }
            else
            {
                // The nested initializer fills the Audit instance the new model already holds
                // rather than creating one.
                model = new BudgetItemCategoryModel
                {
                    Audit =
                    {
                        CreationDate = clientDateTime,
                        CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                        CreatedBy = CurrentUser.UserCode
                    }
                };
            }
            // Ajax requests get the partial view; others get the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(BudgetItemCategoryModel model)
        {
            try
            {
                // Save stamps the audit values here rather than trusting the posted ones.
                if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });
                // One instant backs both the Gregorian and the Hijri stamps set below.
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<BudgetItemCategoryModel> response;
                if (model.BudgetItemCategoryCode != null)
                {
                    // An extra API call fetches the stored record. If it fails, its failure is
                    // returned and no edit is sent.
                    WebApiResponse<BudgetItemCategoryModel> current = await _apiBudgetService.GetBudgetItemCategory(model.BudgetItemCategoryCode);
                    if (!current.IsSucceded) return ResponseFailedMessage<BudgetItemCategoryRes>(current.Message, current.StatusCode);
                    // Creation fields are copied from the stored record, so a posted form cannot
                    // change who created the category or when.
                    model.Audit.CreationDate = current.Response.Audit.CreationDate;
                    model.Audit.CreationDateHijri = current.Response.Audit.CreationDateHijri;
                    model.Audit.CreatedBy = current.Response.Audit.CreatedBy;
                    // Modification fields take the current user and this request's time.
                    model.Audit.ModificationDate = clientDateTime;
                    model.Audit.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.Audit.ModifiedBy = CurrentUser.UserCode;
                    response = await _apiBudgetService.EditBudgetItemCategory(model, model.BudgetItemCategoryCode);
                }
                else
                {
                    // On add only the creation fields are set; the posted modification fields go
                    // to the API unchanged. The posted Audit must be non-null because it is
                    // written in place.
                    model.Audit.CreationDate = clientDateTime;
                    model.Audit.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.Audit.CreatedBy = CurrentUser.UserCode;
                    response = await _apiBudgetService.AddBudgetItemCategory(model);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<BudgetItemCategoryRes>(response.Message, response.StatusCode); ;
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Budget Head Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Deletes by id. Success gives success JSON; failure gives the API's message and
                // status code.
                WebApiResponse<bool> response = await _apiBudgetService.RemoveBudgetItemCategory(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<BudgetItemCategoryRes>(response.Message, response.StatusCode); ;
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete Budget Head Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Returns the full category list unpaged as JSON; AllowGet lets GET requests receive it.
        /// </summary>
        public async Task<ActionResult> GetBudgetItemCategory()
        {
            WebApiResponse<IList<BudgetItemCategoryModel>> response = await _apiBudgetService.GetBudgetItemCategory();
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
