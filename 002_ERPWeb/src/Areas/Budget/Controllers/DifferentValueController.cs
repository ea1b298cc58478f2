/*
 * Manages the different-value records of one budget item. It offers a grid partial, an editor,
 * save and delete endpoints, and a lookup of the months a different value may use. Reads and the
 * editor model come from the budget API. Saves are audit-stamped with the client's local time
 * before being sent as an add or an edit. Every outcome is returned as JSON or a partial view,
 * with failures routed through the base controller's ResponseFailedMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Budget;
using Models.Budget.Resources;
using Models.Common;
using SST.Integration.Dto;
using ERPWeb.Helper;

namespace ERPWeb.Areas.Budget.Controllers;

public class DifferentValueController : BaseController
{
    #region Attribute 

    private readonly IApiBudgetService _apiBudgetService;

    #endregion

    #region Constructor 

    public DifferentValueController(IApiBudgetService apiBudgetService)
    {
        _apiBudgetService = apiBudgetService;
    }

    #endregion

    #region DifferentValue

    public ActionResult Index(int? budgetItemCode)
    {
        // A missing budget item code becomes 0, so the partial's model is always an integer.
        return PartialView("_Index", budgetItemCode ?? 0);
    }

    /// <summary>
    ///     Read Different Values Method
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<ActionResult> DifferentValue_Read([DataSourceRequest] DataSourceRequest request,
        int? budgetItemCode)
    {
        // The grid's paging, sorting and filtering are applied in memory to the full list returned
        // for the item.
        var response = await _apiBudgetService.GetDifferentValues(budgetItemCode ?? 0);
        if (!response.IsSucceded)
            return ResponseFailedMessage<BudgetItemRes>(response.Message, response.StatusCode);
            
        return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
    }

    /// <summary>
    ///     Open Different Value Method
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public async Task<ActionResult> Save(int? id, int? budgetItemCode)
    {
        // Unlike the condition editor, both the new and the edit case call the API. The possibly
        // null id and the item code are both sent, and the API returns the model the editor opens
        // with.
        var dic = new Dictionary<string, object>
        {
            {"id", id},
            {"budgetItemCode", budgetItemCode},
        };

        var response = await _apiBudgetService.GetDifferentValue(dic);
        if (!response.IsSucceded)
            return ResponseFailedMessage<BudgetItemRes>(response.Message, response.StatusCode);

        return PartialView("_Save", response.Response);
    }

    /// <summary>
    ///     Save Different Value Method
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost]
    public async Task<ActionResult> Save(DifferentValueModel model)
    {
        try
        {
            if (!ModelState.IsValid) return Json(new { IsSuccess = false, Message = GetModelError() });
            var dtClient = GetClientDateTime(DateTime.UtcNow);

            WebApiResponse<DifferentValueModel> response;
            // A non-null different-value code marks an edit, which passes the existing audit
            // record with the Modify option. Otherwise a creation audit is built and the record is
            // added.
            if (model.DifferentValueCode != null)
            {
                model.Audit = CreateModifyModel.FillAuditProperty(dtClient,
                    ERPWeb.Helper.DateUtilities.ConvertDateToHijri(dtClient), CurrentUser.UserCode,
                    CreateModifyModel.FillOptions.Modify, model.Audit);

                response = await _apiBudgetService.EditDifferentValue(model, model.DifferentValueCode.GetValueOrDefault());
            }
            else
            {
                model.Audit = CreateModifyModel.FillAuditProperty(dtClient,
                    ERPWeb.Helper.DateUtilities.ConvertDateToHijri(dtClient), CurrentUser.UserCode,
                    CreateModifyModel.FillOptions.Creation);

                response = await _apiBudgetService.AddDifferentValue(model);
            }

            return !response.IsSucceded
                ? ResponseFailedMessage<BudgetItemRes>(response.Message, response.StatusCode)
                : Json(new {IsSuccess = true, Message = ValidationMessageRes.SaveSuccess});
        }
        catch (Exception ex)
        {
            // Any exception is logged and then reported to the caller as the generic error below.
            LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error,
                "Save Budget Item Different Value Error", false);
        }

        return Json(new {IsSuccess = false, Message = ValidationMessageRes.GeneralError});
    }

    /// <summary>
    ///     Delete Different Value Method
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [HttpPost]
    public async Task<ActionResult> Delete(int id)
    {
        try
        {
            var response = await _apiBudgetService.RemoveDifferentValue(id);
            return !response.IsSucceded
                ? ResponseFailedMessage<BudgetItemRes>(response.Message, response.StatusCode)
                : Json(new {IsSuccess = true, Message = ValidationMessageRes.DeleteSuccess});
        }
        catch (Exception ex)
        {
            LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Budget Item Different Value Error",
                false);
        }

        return Json(new {IsSuccess = false, Message = ValidationMessageRes.GeneralError});
    }

    /// <summary>
    /// Asks the API which month codes are valid for the given comma-separated depending item codes,
    /// then maps those codes onto the full month lookup list.
    /// </summary>
    public async Task<ActionResult> GetValidMonthsListForDifferentValue(string dependingBudgetItemCodesCommaSep)
    {
        var dic = new Dictionary<string, object>
        {
            {"dependingBudgetItemCodesCommaSep", dependingBudgetItemCodesCommaSep},
        };

        var response = await _apiBudgetService.GetValidMonthsListForDifferentValue(dic);
        if (!response.IsSucceded)
            return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

        var allMonths = CommonHelper.GetMonths();
        // Join keeps the order of the full month list and drops months the API did not return. If
        // the API returns 3 and 1, the result is month 1 then month 3, and a code returned twice
        // appears twice.
        var lstLookupModel = allMonths.Join(response.Response, pk => pk.LookupCode, fk => fk, (pk, fk) => pk);

        return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
    }

    #endregion
}
