/*
 * Holds the relative route strings the web layer uses to reach the budget API, grouped by
 * controller: a bare controller name for its basic calls, plus "Controller/Action" strings for the
 * extra actions. Every member is a static expression-bodied property, so each read returns the
 * same literal and nothing can be reassigned at run time.
 */
namespace ERPWeb.Areas.Budget
{
    public static class ApiEndPoints
    {
        // budget actual cost type api endpoint
        public static string BudgetActualCostType => "BudgetActualCostType";

        /// <summary>
        /// The $ prefix has no placeholders, so this is the plain literal
        /// "BudgetActualCostType/GetBudgetActualCostTypeSearch". The controller part is typed out
        /// rather than taken from BudgetActualCostType, so changing that property's value leaves
        /// this route as it is.
        /// </summary>
        public static string GetBudgetActualCostTypeSearch => $"BudgetActualCostType/GetBudgetActualCostTypeSearch";

        public static string GetCostTypesNotAssignedToBudgetItems => $"BudgetActualCostType/GetCostTypesNotAssignedToBudgetItems";
        public static string GetCostTypesAssignedToBudgetItems => $"BudgetActualCostType/GetCostTypesAssignedToBudgetItems";

        // budget item category api endpoint
        public static string BudgetItemCategory => "BudgetItemCategory";

        public static string GetBudgetItemCategorySearch => $"BudgetItemCategory/GetBudgetItemCategorySearch";

        // budget head api endpoint
        public static string BudgetHead => "BudgetHead";

        public static string GetBudgetHeadSearch => "BudgetHead/GetBudgetHeadSearch";

        public static string OpenCloseBudget => "BudgetHead/OpenCloseBudget";

        public static string CancelUnCancelBudget => "BudgetHead/CancelUnCancelBudget";

        public static string AddBudgetSalaryDetails => "BudgetHead/AddBudgetSalaryDetails";

        public static string AddBudgetNumericBudgets => "BudgetHead/AddBudgetNumericBudgets";

        public static string CopyBudgetHead => "BudgetHead/CopyBudgetHead";
        public static string GetBudgetHeadMonthsList => $"BudgetHead/GetBudgetHeadMonthsList";

        // budget item endpoint
        public static string BudgetItem => "BudgetItem";

        public static string GetBudgetItems => "BudgetItem/GetBudgetItems";

        public static string GetCalculatedBudgetItems => "BudgetItem/GetCalculatedBudgetItems";

        public static string GetClosedBudgetItems => "BudgetItem/GetClosedBudgetItems";

        public static string CloseBudgetItem => "BudgetItem/CloseBudgetItem";

        public static string OpenBudgetItem => "BudgetItem/OpenBudgetItem";

        public static string CancelBudgetItemCalculation => "BudgetItem/CancelBudgetItemCalculation";

        public static string CalculateBudgetItem => "BudgetItem/CalculateBudgetItem";

        public static string GetBudgetItemsNotBasedOnSalary => "BudgetItem/GetBudgetItemsNotBasedOnSalary";

        public static string GetBudgetItemsComparedToActualCost => "BudgetItem/GetBudgetItemsComparedToActualCost";

        // budget employee detail endpoint
        public static string BudgetEmployeeDetail => "BudgetEmployeeDetail";

        // budget actual cost endpoint
        public static string BudgetActualCost => "BudgetActualCost";

        public static string GetBudgetActualCostSearch => "BudgetActualCost/GetBudgetActualCostSearch";

        // budget dashboard endpoint

        public static string BudgetDashboardGetBudgetCompareByItem => "BudgetDashboard/GetBudgetCompareByItem";
        /// <summary>
        /// The dashboard group has no bare controller property, so each of its routes spells out
        /// the full "BudgetDashboard/" prefix.
        /// </summary>
        public static string BudgetDashboardGetBudgetCompareByItemDetails => "BudgetDashboard/GetBudgetCompareByItemDetails";

        public static string BudgetDashboardGetBudgetCompareByMonth => "BudgetDashboard/GetBudgetCompareByMonth";
        public static string BudgetDashboardGetBudgetCompareByMonthDetails => "BudgetDashboard/GetBudgetCompareByMonthDetails";

        // budget expected employees endpoint
        public static string BudgetExpectedEmployees => "BudgetExpectedEmployees";

        /// <summary>
        /// Unlike the other groups, these routes are built from BudgetExpectedEmployees.
        /// GetPositionSectionData evaluates to "BudgetExpectedEmployees/GetPositionSectionData",
        /// and a change to the base name flows into all three routes.
        /// </summary>
        public static string GetPositionSectionData => $"{BudgetExpectedEmployees}/GetPositionSectionData";

        /// <summary>
        /// The action segment is "GetByBudgetHeadCode", not the property name, so the route is
        /// "BudgetExpectedEmployees/GetByBudgetHeadCode".
        /// </summary>
        public static string GetBudgetExpectedEmployeesByBudgetHeadCode => $"{BudgetExpectedEmployees}/GetByBudgetHeadCode";

        public static string GetBudgetExpectedEmployeesByBudgetNumericBudgetCode => $"{BudgetExpectedEmployees}/GetByBudgetNumericBudgetCode";

        // budget differentvalue endpoint
        public static string DifferentValue => "DifferentValue";

        public static string GetDifferentValueByBudgetItem => "DifferentValue/GetDifferentValueByBudgetItem";

        public static string GetValidMonthsListForDifferentValue => "DifferentValue/GetValidMonthsListForDifferentValue";

        /// <summary>
        /// DifferentValueCondition is a controller name of its own, so its conditions route starts
        /// with "DifferentValueCondition/" and is not nested under DifferentValue.
        /// </summary>
        public static string DifferentValueCondition => "DifferentValueCondition";

        public static string GetDifferentValueConditions => "DifferentValueCondition/GetDifferentValueConditions";
    }
}
