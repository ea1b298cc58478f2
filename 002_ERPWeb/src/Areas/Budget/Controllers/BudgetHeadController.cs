/*
 * Serves the budget head screens: a paged grid, a create/edit form, single-record state changes
 * and select lists, each sending the work to the injected budget API service. Every action reads
 * the service response's IsSucceded flag and returns either JSON, a view, or the
 * ResponseFailedMessage result built from the response's Message and StatusCode. The grid read
 * turns the Kendo request into a paging request and turns the paged result back into a Kendo
 * result. Save GET prepares a model with audit stamps for the form, and Save POST picks add or
 * edit by whether BudgetHeadCode has a value. The POST actions catch exceptions, log them and
 * return a general error JSON.
 */
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Budget;
using Models.Budget.Resources;
using SST.Integration.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using System.Linq;
using System;

namespace ERPWeb.Areas.Budget.Controllers
{
    public class BudgetHeadController : BaseController
    {
        #region variables

        /// <summary>
        /// The only state the controller holds, set once by the constructor and used by every
        /// action.
        /// </summary>
        private readonly IApiBudgetService _apiBudgetService;

        #endregion variables

        #region Constructors

        public BudgetHeadController(IApiBudgetService apiBudgetService)
        {
            _apiBudgetService = apiBudgetService;
        }

        #endregion Constructors

        #region Actions

        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BudgetHead_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The Kendo paging, sorting and filter request is copied into the search model, so the
            // service receives a single object.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiBudgetService.GetBudgetHead_Read(search);

            // AllowGet lets MVC return this JSON to GET requests, which it otherwise refuses.
            return response.IsSucceded ? Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet) : ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // One client-local time feeds both the Gregorian and Hijri audit stamps, so the two
            // always describe the same moment.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            BudgetHeadModel model;
            // With an id the existing record is loaded and returned early on failure, so a missing
            // or failed record never reaches the view.
            if (id.HasValue)
            {
                var response = await _apiBudgetService.GetBudgetHead(id);
                if (!response.IsSucceded)
                {
                    return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
                }
                model = response.Response;
                // These modification stamps only fill the form; the POST replaces the whole Audit
                // object before saving.
                model.Audit.ModificationDate = clientDateTime;
                model.Audit.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.Audit.ModifiedBy = CurrentUser.UserCode;
            }
            else
                model = new BudgetHeadModel
                {
                    Audit = { CreationDate = clientDateTime, CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime), CreatedBy = CurrentUser.UserCode },
                    FromYear = DateTime.Now.Year,
                    ToYear = DateTime.Now.Year,
                    FromMonth = DateTime.Now.Month,
                    ToMonth = DateTime.Now.Month
                };

            // Ajax callers get the partial view for embedding in the page; other callers get the
            // full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(BudgetHeadModel model)
        {
            try
            {
                // Validation errors come back as JSON with IsSucceded false, and the service is
                // never called.
                if (!ModelState.IsValid) return Json(new { IsSucceded = false, Message = GetModelError() });

                // Audit values posted by the form are discarded: an existing code gets the
                // no-argument fill, and a new record gets the Creation option.
                model.Audit = model.BudgetHeadCode.HasValue ? FillAuditProperty() : FillAuditProperty(CreateModifyModel.FillOptions.Creation);
                // A null BudgetHeadCode means a new head, so it is added; otherwise the record
                // with that code is edited.
                var response = (model.BudgetHeadCode.HasValue) ?
                    await _apiBudgetService.EditBudgetHead(model, model.BudgetHeadCode)
                    : await _apiBudgetService.AddBudgetHead(model);

                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) :
                   ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Budget Head Error");
            }
            // Reached only after an exception has been logged, since each path in the try block
            // returns.
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // On success it returns the same SaveSuccess message text that the save actions
                // use.
                var response = await _apiBudgetService.RemoveBudgetHead(id);
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) :
                  ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Budget Head Error");
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OpenCloseBudget(int id)
        {
            try
            {
                // Only the code and fresh audit values are sent. Which state the head moves to is
                // decided by the service.
                var response = await _apiBudgetService.OpenCloseBudget(new BudgetHeadModel { BudgetHeadCode = id, Audit = FillAuditProperty() });
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Close Budget Head Error");
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CancelUnCancelBudget(int id)
        {
            try
            {
                // Same pattern as OpenCloseBudget: the code plus audit values, and the service
                // decides the resulting state.
                var response = await _apiBudgetService.CancelUnCancelBudget(new BudgetHeadModel { BudgetHeadCode = id, Audit = FillAuditProperty() });
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel UnCancel Budget Head Error");
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AddBudgetSalaryDetails(int id)
        {
            try
            {
                // Sends only the head's code and audit values; the service works out the salary
                // details from the stored head.
                var response = await _apiBudgetService.AddBudgetSalaryDetails(new BudgetHeadModel { BudgetHeadCode = id, Audit = FillAuditProperty() });
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Add Budget Salary Details Budget Head Error");
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AddBudgetNumericBudgets(int id)
        {
            try
            {
                // Same call shape as the salary details action, but aimed at the numeric budgets
                // endpoint.
                var response = await _apiBudgetService.AddBudgetNumericBudgets(new BudgetHeadModel { BudgetHeadCode = id, Audit = FillAuditProperty() });
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Add Budget Numeric Budgets Budget Head Error");
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CopyBudgetHead(int id)
        {
            try
            {
                // Uses the Creation audit option, like adding a new head, rather than the
                // no-argument fill used by the other post actions.
                var response = await _apiBudgetService.CopyBudgetHead(new BudgetHeadModel { BudgetHeadCode = id, Audit = FillAuditProperty(CreateModifyModel.FillOptions.Creation) });
                return response.IsSucceded ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess }) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Copy Budget Head Error");
            }
            return Json(new { IsSucceded = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Renders its default view without calling the service.
        /// </summary>
        public ActionResult Test()
        {
            return View();
        }
        #endregion Actions

        #region Select 2

        public async Task<ActionResult> GetBudgetHead()
        {
            // Returns the unfiltered list from the parameterless overload, for select lists.
            var response = await _apiBudgetService.GetBudgetHead();
            return response.IsSucceded ? Json(response.Response, JsonRequestBehavior.AllowGet)
                : ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
        }

        public async Task<ActionResult> GetOpenBudgetHead()
        {
            // Column-to-value filter passed to the service. Its keys must match names the service
            // understands, and how it treats the null isCanceled value is up to the service.
            var dicOfColAndVal = new Dictionary<string, object>()
            {
                { "isClosed", false },
                { "isCanceled", null }
            };
            var response = await _apiBudgetService.GetBudgetHead(dicOfColAndVal);
            return response.IsSucceded ? Json(response.Response, JsonRequestBehavior.AllowGet)
                : ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
        }

        public async Task<ActionResult> GetBudgetHeadByCode(int budgetHeadCode)
        {
            // The same GetBudgetHead name resolves to an int overload here, which returns one head
            // and not a list.
            var response = await _apiBudgetService.GetBudgetHead(budgetHeadCode);
            return response.IsSucceded ? Json(response.Response, JsonRequestBehavior.AllowGet)
                : ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
        }

        public async Task<ActionResult> GetBudgetHeadMonthsList(int budgetHeadCode)
        {
            var response = await _apiBudgetService.GetBudgetHeadMonthsList(budgetHeadCode);
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            
            // Keeps only the months from CommonHelper.GetMonths whose LookupCode appears in the
            // returned numbers, in GetMonths order. Join emits one result per match, so a response
            // of 1, 2, 2 yields month 1 once and month 2 twice, and an empty response yields an
            // empty list.
            var lstLookupModel = CommonHelper.GetMonths().Join(response.Response, pk => pk.LookupCode, fk => fk, (pk, fk) => pk);
            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }

        #endregion Select2
    }
}
