/*
 * Serves the budget dashboard page and its JSON feeds. Two POST actions turn search criteria into
 * a parameter dictionary for the budget API and return the result as raw JSON. The details actions
 * render a shared partial whose grid then loads its rows through a separate read action. Every
 * call goes through the injected budget service. An unsuccessful response is turned into a failure
 * result by the base controller's ResponseFailedMessage rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Budget;
using Models.Budget.Resources;
using ERPWeb.Helper;
using ERPWeb.Helper;
using Models.Common;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Budget.Controllers;

public class DashBoardController : BaseController
{
    #region Attribute

    /// <summary>
    /// Budget API client supplied by the constructor; it is the only data source for every action
    /// here.
    /// </summary>
    private readonly IApiBudgetService _apiBudgetService;

    #endregion

    #region Constructor

    public DashBoardController(IApiBudgetService apiBudgetService)
    {
        _apiBudgetService = apiBudgetService;
    }

    #endregion

    #region DashBoard

    public ActionResult Index()
    {
        return View();
    }

    /// <summary>
    /// Invalid criteria yield an empty JSON array instead of an error, so the caller still receives
    /// a well-formed but empty result. The salary-type and month selections are flattened into
    /// comma-separated strings, so months 1, 2 and 3 are sent as "1,2,3".
    /// </summary>
    [HttpPost]
    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> GetBudgetCompareByItem(SearchBudgetDashBoard model)
    {
        // Invalid search criteria
        if (!model.IsSearchCriteriaByItemValid)
            return Json(new List<BudgetDashboardModel>());

        // Search by search criteria ...
        var dic = new Dictionary<string, object>
        {
            {"budgetHeadCode", model.SearchBudgetHeadCodeByItem},
            {"budgetItemCode", model.SearchBudgetItemCodeByItem},
            {"year", model.SearchCostYearByItem},
            {"compareSalaryType", string.Join(",", model.SearchSalaryTypeForCompareByItem)},
            {"months", string.Join(",", model.SearchCostMonthByItem) ?? ""},
        };

        var response = await _apiBudgetService.GetBudgetDashboardGetBudgetCompareByItem(dic);
        if (!response.IsSucceded)
            return ResponseFailedMessage<BudgetActualCostRes>(response.Message, response.StatusCode);

        return Json(response.Response, JsonRequestBehavior.AllowGet);
    }

    /// <summary>
    /// Differs from the by-item search in several ways. It sends several item codes as one
    /// comma-separated string, a single month and a single compare type. It also sends the current
    /// UI language as its integer value.
    /// </summary>
    [HttpPost]
    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> GetBudgetCompareByMonth(SearchBudgetDashBoard model)
    {
        // Invalid search criteria
        if (!model.IsSearchCriteriaByMonthValid)
            return Json(new List<BudgetDashboardModel>());

        // Search by search criteria ...
        var dic = new Dictionary<string, object>
        {
            {"budgetHeadCode", model.SearchBudgetHeadCodeByMonth},
            {"budgetItemCodes", string.Join(",",model.SearchBudgetItemCodeByMonth)},
            {"year", model.SearchCostYearByMonth},
            {"month", model.SearchCostMonthByMonth},
            {"compareSalaryType", model.SearchSalaryTypeForCompareByMonth},
            {"languageId", (int)CurrentLanguage},
        };

        var response = await _apiBudgetService.GetBudgetDashboardGetBudgetCompareByMonth(dic);
        if (!response.IsSucceded)
            return ResponseFailedMessage<BudgetActualCostRes>(response.Message, response.StatusCode);

        return Json(response.Response, JsonRequestBehavior.AllowGet);

    }

    /// <summary>
    /// Only copies the selected head, year, month and field into ViewBag as strings for the shared
    /// "_BudgetCompareDetails" partial. No data is loaded here; the partial's grid fetches it later
    /// through GetBudgetCompareDetails_Read.
    /// </summary>
    public ActionResult GetBudgetCompareByItemDetails(int budgetHeadCode,
                                                        int year,
                                                        int month,
                                                        string field)
    {
        ViewBag.BudgetHeadCode = budgetHeadCode.ToString();
        ViewBag.Year = year.ToString();
        ViewBag.Month = month.ToString();

        ViewBag.Field = field;

        return PartialView("_BudgetCompareDetails");
    }

    /// <summary>
    /// Uses the same partial as the by-item details but supplies an item code instead of a year and
    /// month.
    /// </summary>
    public ActionResult GetBudgetCompareByMonthDetails(int budgetHeadCode,
                                                        int budgetItemCode,
                                                        string field)
    {
        ViewBag.BudgetHeadCode = budgetHeadCode.ToString();
        ViewBag.BudgetItemCode = budgetItemCode.ToString();

        ViewBag.Field = field;

        return PartialView("_BudgetCompareDetails");
    }

    /// <summary>
    /// A budgetItemCode of 0 selects the head-level breakdown, which needs a year and month. Any
    /// other value selects the item-level breakdown, where the year and month are not sent. Either
    /// way the full list comes back from the API, and ToDataSourceResult applies the grid's paging,
    /// sorting and filtering to it in memory.
    /// </summary>
    public async Task<ActionResult> GetBudgetCompareDetails_Read(
        [DataSourceRequest] DataSourceRequest request,
        int budgetHeadCode,
        int budgetItemCode,
        int year,
        int month)
    {
        // By Head
        if (budgetItemCode == 0)
        {
            var dic = new Dictionary<string, object>
            {
                {"budgetHeadCode", budgetHeadCode},
                {"year", year},
                {"month", month},
                {"languageId", (int)CurrentLanguage},
            };

            var response = await _apiBudgetService.GetBudgetDashboardGetBudgetCompareByItemDetails(dic);
            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetActualCostRes>(response.Message, response.StatusCode);

            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        // By Item
        else
        {
            var dic = new Dictionary<string, object>
            {
                {"budgetHeadCode", budgetHeadCode},
                {"budgetItemCode", budgetItemCode},
                {"languageId", (int)CurrentLanguage},
            };

            var response = await _apiBudgetService.GetBudgetDashboardGetBudgetCompareByMonthDetails(dic);
            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetActualCostRes>(response.Message, response.StatusCode);

            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }

    #endregion
}
