/*
 * Serves the budget actual-cost screen through the injected IApiBudgetService. Index renders the
 * page, the read action feeds a Kendo grid that the API pages, GET Save builds the form model, and
 * POST Save and Delete write back. Every API call returns a WebApiResponse whose IsSucceded flag
 * chooses between the normal result and ResponseFailedMessage. Save and Delete answer with a JSON
 * object that carries success and message, and they log any exception and turn it into the general
 * error message.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Budget;
using Models.Budget.Resources;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Budget.Controllers
{
    public class BudgetActualCostController : BaseController
    {
        private readonly IApiBudgetService _apiBudgetService;

        public BudgetActualCostController(IApiBudgetService apiBudgetService)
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
        public async Task<ActionResult> BudgetActualCost_Read([DataSourceRequest] DataSourceRequest request, SearchBudgetActualCost search)
        {
            // Turns Kendo's page, sort and filter request into the API's paging request, so only
            // the requested page comes back.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<BudgetActualCostModel>> response = await _apiBudgetService.GetBudgetActualCost(search);
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Client-local time derived from the current UTC time; the same value feeds both the
            // Gregorian and the Hijri stamps.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            BudgetActualCostModel model;
            if (id != null)
            {
                // For an existing record, its Audit object is updated in place, so the API must
                // return it non-null.
                WebApiResponse<BudgetActualCostModel> response = await _apiBudgetService.GetBudgetActualCost(id);
                if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
                model = response.Response;
                model.Audit.ModificationDate = clientDateTime;
                model.Audit.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.Audit.ModifiedBy = CurrentUser.UserCode;
            }
            else
            {
                // The nested initializer sets properties on the Audit instance the new model
                // already holds; it does not create one.
                model = new BudgetActualCostModel
                {
                    Audit =
                    {
                        CreationDate = clientDateTime,
                        CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                        CreatedBy = CurrentUser.UserCode
                    }
                };
            }
            // Ajax requests get the partial view without a layout; direct navigation gets the full
            // view.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(BudgetActualCostModel model)
        {
            try
            {
                if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });
                // For cost entry type 2 the period comes from CostDate: a CostDate in month 7 of
                // year Y gives CostYear Y and CostMonth 7. A null CostDate here throws, and the
                // catch below logs it and reports the general error.
                if (model.CostEntryTypeCode == 2)
                {
                    model.CostYear = model.CostDate.Value.Year;
                    model.CostMonth = model.CostDate.Value.Month;
                }

                WebApiResponse<BudgetActualCostModel> response;
                // A present key means edit and a null key means add. POST Save does not restamp
                // Audit; it sends whatever audit values the form posted.
                if (model.BudgetActualCostCode != null)
                {
                    // Edit api call here
                    response = await _apiBudgetService.EditBudgetActualCost(model, model.BudgetActualCostCode);
                }
                else
                {
                    // Add api call here
                    response = await _apiBudgetService.AddBudgetActualCost(model);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Budget Actual Cost Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Deletes by id. Only IsSucceded is inspected, not the bool the API returns.
                WebApiResponse<bool> response = await _apiBudgetService.RemoveBudgetActualCost(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete Budget Actual Cost Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
    }
}
