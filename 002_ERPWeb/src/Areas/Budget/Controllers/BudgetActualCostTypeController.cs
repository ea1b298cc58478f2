/*
 * Maintains the list of actual-cost types and serves it to other screens. The grid read is paged
 * by the API, GET Save returns the edit popup, and POST Save and Delete write through
 * IApiBudgetService and answer with success/message JSON. Three lookup actions turn the types into
 * code/name pairs for dropdowns. Audit stamps are set only when saving, through
 * CreateModifyModel.FillAuditProperty. The lookups pick the Arabic name or the default name
 * according to CurrentLanguage.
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
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Budget.Controllers
{
    public class BudgetActualCostTypeController : BaseController
    {
        private readonly IApiBudgetService _apiBudgetService;

        public BudgetActualCostTypeController(IApiBudgetService apiBudgetService)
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
        public async Task<ActionResult> BudgetActualCostType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Kendo's paging request is converted and attached to the search, so the API returns
            // only the requested page.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<BudgetActualCostTypeModel>> response = await _apiBudgetService.GetBudgetActualCostType_Read(search);
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetActualCostTypeRes>(response.Message, response.StatusCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // No id means a new type: an empty model goes to the popup without calling the API.
            // This action returns a partial view whether or not the request is Ajax.
            if (id == null) return PartialView(new BudgetActualCostTypeModel());

            WebApiResponse<BudgetActualCostTypeModel> response = await _apiBudgetService.GetBudgetActualCostType(id);
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetActualCostTypeRes>(response.Message, response.StatusCode);
            return PartialView(response.Response);
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(BudgetActualCostTypeModel model)
        {
            try
            {
                if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });
                // Read once so that the Gregorian and Hijri stamps describe the same instant.
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<BudgetActualCostTypeModel> response;
                // A non-null code means edit. In both branches FillAuditProperty replaces Audit as
                // a whole, so any audit values posted from the form are discarded. Edit passes
                // FillOptions.Modify, and add uses the default option.
                if (model.BudgetActualCostTypeCode != null)
                {
                    // Edit api call here
                    model.Audit = CreateModifyModel.FillAuditProperty(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, CreateModifyModel.FillOptions.Modify);
                    response = await _apiBudgetService.EditBudgetActualCostType(model, model.BudgetActualCostTypeCode);
                }
                else
                {
                    // Add api call here
                    model.Audit = CreateModifyModel.FillAuditProperty(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode);
                    response = await _apiBudgetService.AddBudgetActualCostType(model);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<BudgetActualCostTypeRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is logged with its full text and falls through to the
                // general-error JSON below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Budget Actual Cost Type Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Answers with DeleteSuccess on success; on failure the API's message and status
                // code go through ResponseFailedMessage.
                WebApiResponse<bool> response = await _apiBudgetService.RemoveBudgetActualCostType(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<BudgetActualCostTypeRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete Budget Actual Cost Type Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Lists every type for lookup use, returned as JSON to a GET request, which is why
        /// AllowGet is set.
        /// </summary>
        public async Task<ActionResult> GetCostTypes()
        {
            WebApiResponse<IList<BudgetActualCostTypeModel>> response = await _apiBudgetService.GetBudgetActualCostType();
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            // Each type becomes a LookupModel. A null code maps to 0 through GetValueOrDefault,
            // and the name is Arabic_Name when the current language is Arabic, otherwise Name. For
            // example, a type with code 4 under Arabic yields LookupCode 4 and its Arabic_Name.
            List<LookupModel> lstLookupModel = response.Response.Select(p => new LookupModel
            {
                LookupCode = p.BudgetActualCostTypeCode.GetValueOrDefault(),
                LookupName = CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name
            }).ToList();
            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Uses the same mapping, but the API limits the list to types not linked to the given
        /// budget item.
        /// </summary>
        public async Task<ActionResult> GetCostTypesNotAssignedToBudgetItems(int budgetItemCode)
        {
            WebApiResponse<IList<BudgetActualCostTypeModel>> response = await _apiBudgetService.GetCostTypesNotAssignedToBudgetItems(budgetItemCode);
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            List<LookupModel> lstLookupModel = response.Response.Select(p => new LookupModel
            {
                LookupCode = p.BudgetActualCostTypeCode.GetValueOrDefault(),
                LookupName = CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name
            }).ToList();
            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Counterpart of the previous action: only the types already linked to the given budget
        /// item, mapped the same way.
        /// </summary>
        public async Task<ActionResult> GetCostTypesAssignedToBudgetItems(int budgetItemCode)
        {
            WebApiResponse<IList<BudgetActualCostTypeModel>> response = await _apiBudgetService.GetCostTypesAssignedToBudgetItems(budgetItemCode);
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            List<LookupModel> lstLookupModel = response.Response.Select(p => new LookupModel
            {
                LookupCode = p.BudgetActualCostTypeCode.GetValueOrDefault(),
                LookupName = CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name
            }).ToList();
            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }
    }
}
