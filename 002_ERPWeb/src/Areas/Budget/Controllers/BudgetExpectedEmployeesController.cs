/*
 * Edits the expected-employee rows of a budget. GetPositionSectionData loads the numeric-budget
 * data for a head, section and position, and stores the head's MonthsCount in TempData. GET Save
 * then reads that count through TempDataMonthsCount to fill the item form, falling back to 1 if no
 * lookup has stored one. The detail grid reads all rows of one numeric budget and Kendo pages them
 * in memory. POST Save and Delete write through IApiBudgetService, with audit stamps set at post
 * time.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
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
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Budget.Controllers
{
    public class BudgetExpectedEmployeesController : BaseController
    {
        private readonly IApiBudgetService _apiBudgetService;

        /// <summary>
        /// Peek reads without marking the entry for removal, so a stored count survives across
        /// requests. For example, after a lookup stores 12, each later Save GET sees 12. A missing
        /// key gives 1. The cast assumes the entry holds an int.
        /// </summary>
        public int TempDataMonthsCount
        {
            get => TempData.Peek("MonthsCount") != null ? (int)TempData.Peek("MonthsCount") : 1;
        }

        public BudgetExpectedEmployeesController(IApiBudgetService apiBudgetService)
        {
            _apiBudgetService = apiBudgetService;
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index(int? budgetHeadCode)
        {
            // A missing head code becomes 0, so the view always receives a number.
            ViewBag.BudgetHeadCode = budgetHeadCode ?? 0;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BudgetExpectedEmployeeDetails_Read([DataSourceRequest] DataSourceRequest request, int? budgetNumericBudgetCode)
        {
            // Without a numeric budget code no API call is made, and the grid gets a JSON null.
            if (!budgetNumericBudgetCode.HasValue) return Json(null, JsonRequestBehavior.AllowGet);

            WebApiResponse<IList<BudgetExpectedEmployeeModel>> response =
                await _apiBudgetService.GetBudgetExpectedEmployeesByBudgetNumericBudgetCode(budgetNumericBudgetCode.Value);

            if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            // ToDataSourceResult applies the grid's paging, sorting and filtering in memory to the
            // full list the API returned.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // A new item form: no API call, only the months count from TempData.
            if (!id.HasValue) return PartialView("_Item", new BudgetExpectedEmployeeModel() { MonthsCount = this.TempDataMonthsCount });

            // Get api call here
            WebApiResponse<BudgetExpectedEmployeeModel> response = await _apiBudgetService.GetBudgetExpectedEmployee(id);
            // A failed load returns the API's failure instead of the form.
            if (!response.IsSucceded) return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            BudgetExpectedEmployeeModel model = response.Response;
            // The loaded record's MonthsCount is overwritten with the TempData value.
            model.MonthsCount = TempDataMonthsCount;
            return PartialView("_Item", model);
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(BudgetExpectedEmployeeModel model)
        {
            try
            {
                if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<BudgetExpectedEmployeeModel> response;
                // A present code means edit and a null code means add. In both cases a fresh
                // CreateModifyModel replaces the posted Audit. Edit fills only the modification
                // fields and add fills only the creation fields, so the other fields stay at their
                // defaults.
                if (model.BudgetExpectedEmployeeCode != null)
                {
                    // Edit api call here
                    model.Audit = new CreateModifyModel
                    {
                        ModificationDate = clientDateTime,
                        ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                        ModifiedBy = CurrentUser.UserCode
                    };
                    response = await _apiBudgetService.EditBudgetExpectedEmployee(model, model.BudgetExpectedEmployeeCode);
                }
                else
                {
                    // Add api call here
                    model.Audit = new CreateModifyModel
                    {
                        CreationDate = clientDateTime,
                        CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                        CreatedBy = CurrentUser.UserCode
                    };
                    response = await _apiBudgetService.AddBudgetExpectedEmployee(model);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Budget Expected Employee Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // API Delete call here
                WebApiResponse<bool> response = await _apiBudgetService.RemoveBudgetExpectedEmployee(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The logged exception falls through to the general-error JSON.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Delete Budget Expected Employee Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        public async Task<ActionResult> GetPositionSectionData(int budgetHeadCode, string sectionCode, string positionCode)
        {
            // The three filters go to the API as a dictionary from name to value.
            var dictlist = new Dictionary<string, object>
            {
                { "budgetHeadCode", budgetHeadCode },
                { "sectionCode", sectionCode },
                { "positionCode", positionCode }
            };

            WebApiResponse<BudgetNumericBudgetModel> response = await _apiBudgetService.GetPositionSectionData(dictlist);
            if (response.IsSucceded)
            {
                // Stored only on success, so after a failed lookup GET Save keeps using any
                // earlier count, or 1.
                TempData["MonthsCount"] = response.Response.BudgetHead.MonthsCount;
                return Json(response.Response, JsonRequestBehavior.AllowGet);
            }

            return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
        }
    }
}
