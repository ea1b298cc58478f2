/*
 * Provides the grid, editor and delete endpoints for the conditions attached to one
 * different-value record, identified by its different-value code. The Index partial hosts a grid
 * that reads through DifferentValueCondition_Read. The GET Save builds or loads the editor model.
 * The POST Save and Delete forward changes to the budget API and answer with an IsSuccess/Message
 * JSON object. Saves stamp audit data from the client's local time before calling the API.
 */
using System;
using System.Collections.Generic;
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
using Telerik.Reporting.Services;
using ERPWeb.Helper;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Budget.Controllers;

public class DifferentValueConditionController : BaseController
{
    #region Attribute 

    private readonly IApiBudgetService _apiBudgetService;

    #endregion

    #region Constructor 

    public DifferentValueConditionController(IApiBudgetService apiBudgetService)
    {
        _apiBudgetService = apiBudgetService;
    }

    #endregion

    #region DifferentValue

    public ActionResult Index(int differentValueCode)
    {
        // The different-value code is passed as the partial's model so the grid inside can scope
        // its reads to it.
        return PartialView("_Index", differentValueCode);
    }

    /// <summary>
    ///     Read Different Value Conditions Method
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<ActionResult> DifferentValueCondition_Read([DataSourceRequest] DataSourceRequest request,
        int? differentValueCode)
    {
        // A missing code is sent to the API as 0 rather than null.
        var response = await _apiBudgetService.GetDifferentValueConditions(differentValueCode ?? 0);
        if (!response.IsSucceded)
            return ResponseFailedMessage<BudgetItemRes>(response.Message, response.StatusCode);

        return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
    }

    /// <summary>
    ///     Open Different Value Condition Method
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public async Task<ActionResult> Save(int? id, int? differentValueCode)
    {
        // With no id, the editor opens for a new condition without calling the API. The new
        // condition is pre-linked to its parent different value, or to 0 when none is given.
        if (id == null)
        {
            var differentValue = new DifferentValueConditionModel();
            differentValue.DifferentValueCode = differentValueCode ?? 0;
            return PartialView("_Save", differentValue);
        }

        var response = await _apiBudgetService.GetDifferentValueCondition(id);
        if (!response.IsSucceded)
            return ResponseFailedMessage<BudgetItemRes>(response.Message, response.StatusCode);

        return PartialView("_Save", response.Response);
    }

    /// <summary>
    ///     Save Different Value Condition Method
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost]
    public async Task<ActionResult> Save(DifferentValueConditionModel model)
    {
        try
        {
            // Validation failures return before any audit stamping or API call.
            if (!ModelState.IsValid) return Json(new { IsSuccess = false, Message = GetModelError() });
            // Converts the current UTC time to the client's time; the same instant is then stored
            // in both Gregorian and Hijri form.
            var dtClient = GetClientDateTime(DateTime.UtcNow);

            SST.Integration.Dto.WebApiResponse<DifferentValueConditionModel> response;
            // A present condition code means an edit: the existing audit record is passed in with
            // the Modify option, and the API edit call is keyed by that code. Otherwise creation
            // audit data is built from scratch and the record is added.
            if (model.DifferentValueConditionCode.HasValue)
            {
                model.Audit = CreateModifyModel.FillAuditProperty(dtClient,
                    ERPWeb.Helper.DateUtilities.ConvertDateToHijri(dtClient), CurrentUser.UserCode,
                    CreateModifyModel.FillOptions.Modify, model.Audit);

                response = await _apiBudgetService.EditDifferentValueCondition(model, model.DifferentValueConditionCode.GetValueOrDefault());
            }
            else
            {
                model.Audit = CreateModifyModel.FillAuditProperty(dtClient,
                    ERPWeb.Helper.DateUtilities.ConvertDateToHijri(dtClient), CurrentUser.UserCode,
                    CreateModifyModel.FillOptions.Creation);
                response = await _apiBudgetService.AddDifferentValueCondition(model);
            }

            // On success, the parent different-value code is echoed back alongside the message.
            return !response.IsSucceded
                ? ResponseFailedMessage<BudgetItemRes>(response.Message, response.StatusCode)
                : Json(
                    new
                    {
                        IsSuccess = true,
                        Message = ValidationMessageRes.SaveSuccess,
                        differentValueCode = model.DifferentValueCode,
                    });
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, and control falls through to the generic error
            // response below.
            LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error,
                "Save Budget Item Different Value Condition Error", false);
        }

        return Json(new {IsSuccess = false, Message = ValidationMessageRes.GeneralError});
    }

    /// <summary>
    ///     Delete Different Value Condition Method
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [HttpPost]
    public async Task<ActionResult> Delete(int id)
    {
        try
        {
            // Deletion happens entirely in the API. A failed response goes through
            // ResponseFailedMessage, and an exception goes through the catch.
            var response = await _apiBudgetService.RemoveDifferentValueCondition(id);
            return !response.IsSucceded
                ? ResponseFailedMessage<BudgetItemRes>(response.Message, response.StatusCode)
                : Json(new {IsSuccess = true, Message = ValidationMessageRes.DeleteSuccess});
        }
        catch (Exception ex)
        {
            LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error,
                "Delete Budget Item Different Value Condition Error", false);
        }

        return Json(new {IsSuccess = false, Message = ValidationMessageRes.GeneralError});
    }

    #endregion
}
