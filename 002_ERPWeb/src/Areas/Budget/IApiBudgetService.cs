using Models.Base;
using Models.Budget;
using SST.Integration;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Budget
{
    /// <summary>The calls of ApiBudgetService, for the controllers.</summary>
    public interface IApiBudgetService
    {
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetHeadModel>>> GetBudgetHead();
        Task<SST.Integration.Dto.WebApiResponse<PagingResult<BudgetHeadModel>>> GetBudgetHead_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<BudgetHeadModel>> GetBudgetHead(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetHeadModel>>> GetBudgetHead(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<BudgetHeadModel>> AddBudgetHead(BudgetHeadModel model);
        Task<SST.Integration.Dto.WebApiResponse<BudgetHeadModel>> EditBudgetHead(BudgetHeadModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetHead(object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> OpenCloseBudget(BudgetHeadModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> CancelUnCancelBudget(BudgetHeadModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> AddBudgetSalaryDetails(BudgetHeadModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> AddBudgetNumericBudgets(BudgetHeadModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> CopyBudgetHead(BudgetHeadModel model);
        Task<SST.Integration.Dto.WebApiResponse<List<int>>> GetBudgetHeadMonthsList(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemCategoryModel>>> GetBudgetItemCategory();
        Task<SST.Integration.Dto.WebApiResponse<PagingResult<BudgetItemCategoryModel>>> GetBudgetItemCategory_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<BudgetItemCategoryModel>> GetBudgetItemCategory(object key);
        Task<SST.Integration.Dto.WebApiResponse<BudgetItemCategoryModel>> AddBudgetItemCategory(BudgetItemCategoryModel model);
        Task<SST.Integration.Dto.WebApiResponse<BudgetItemCategoryModel>> EditBudgetItemCategory(BudgetItemCategoryModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetItemCategory(object key);
        Task<SST.Integration.Dto.WebApiResponse<PagingResult<BudgetActualCostTypeModel>>> GetBudgetActualCostType_Read(QuickSearchModel search);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetActualCostTypeModel>>> GetBudgetActualCostType();
        Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostTypeModel>> GetBudgetActualCostType(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetActualCostTypeModel>>> GetCostTypesNotAssignedToBudgetItems(int budgetItemCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetActualCostTypeModel>>> GetCostTypesAssignedToBudgetItems(int budgetItemCode);
        Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostTypeModel>> AddBudgetActualCostType(BudgetActualCostTypeModel model);
        Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostTypeModel>> EditBudgetActualCostType(BudgetActualCostTypeModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetActualCostType(object key);
        Task<SST.Integration.Dto.WebApiResponse<PagingResult<BudgetActualCostModel>>> GetBudgetActualCost(SearchBudgetActualCost search);
        Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostModel>> GetBudgetActualCost(object key);
        Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostModel>> AddBudgetActualCost(BudgetActualCostModel model);
        Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostModel>> EditBudgetActualCost(BudgetActualCostModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetActualCost(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetDashboardModel>>> GetBudgetDashboardGetBudgetCompareByItem(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetDashboardModel>>> GetBudgetDashboardGetBudgetCompareByMonth(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetDashboardModel>>> GetBudgetDashboardGetBudgetCompareByItemDetails(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetDashboardModel>>> GetBudgetDashboardGetBudgetCompareByMonthDetails(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetBudgetItems(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetBudgetItemsNotBasedOnSalary(int budgetHeadCode);
        Task<SST.Integration.Dto.WebApiResponse<BudgetItemModel>> GetBudgetItem(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetEmployeeDetailModel>>> GetBudgetEmployeeDetail(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<List<BudgetEmployeeDetailModel>>> SaveBudgetEmployeeDetails(List<BudgetEmployeeDetailModel> model);
        Task<SST.Integration.Dto.WebApiResponse<BudgetItemModel>> EditBudgetItem(BudgetItemModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> CloseBudgetItem(BudgetItemModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> OpenBudgetItem(BudgetItemModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> CalculateBudgetItem(BudgetItemModel model);
        Task<SST.Integration.Dto.WebApiResponse<bool>> CancelBudgetItemCalculation(BudgetItemModel model);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetCalculatedBudgetItems(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetClosedBudgetItems(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetBudgetItemsComparedToActualCost(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<BudgetExpectedEmployeeModel>> GetBudgetExpectedEmployee(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetExpectedEmployeeModel>>> GetBudgetExpectedEmployeesByBudgetHeadCode(int budgetHeadCode);
        Task<SST.Integration.Dto.WebApiResponse<IList<BudgetExpectedEmployeeModel>>> GetBudgetExpectedEmployeesByBudgetNumericBudgetCode(int budgetNumericBudgetCode);
        Task<SST.Integration.Dto.WebApiResponse<BudgetExpectedEmployeeModel>> AddBudgetExpectedEmployee(BudgetExpectedEmployeeModel model);
        Task<SST.Integration.Dto.WebApiResponse<BudgetExpectedEmployeeModel>> EditBudgetExpectedEmployee(BudgetExpectedEmployeeModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetExpectedEmployee(object key);
        Task<SST.Integration.Dto.WebApiResponse<BudgetNumericBudgetModel>> GetPositionSectionData(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<DifferentValueModel>>> GetDifferentValues(int budgetItemCode);
        Task<SST.Integration.Dto.WebApiResponse<DifferentValueModel>> GetDifferentValue(object key);
        Task<SST.Integration.Dto.WebApiResponse<DifferentValueModel>> GetDifferentValue(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<DifferentValueModel>> AddDifferentValue(DifferentValueModel model);
        Task<SST.Integration.Dto.WebApiResponse<DifferentValueModel>> EditDifferentValue(DifferentValueModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveDifferentValue(object key);
        Task<SST.Integration.Dto.WebApiResponse<IList<int>>> GetValidMonthsListForDifferentValue(Dictionary<string, object> dictionary);
        Task<SST.Integration.Dto.WebApiResponse<IList<DifferentValueConditionModel>>> GetDifferentValueConditions(int differentValueCode);
        Task<SST.Integration.Dto.WebApiResponse<DifferentValueConditionModel>> GetDifferentValueCondition(object key);
        Task<SST.Integration.Dto.WebApiResponse<DifferentValueConditionModel>> AddDifferentValueCondition(DifferentValueConditionModel model);
        Task<SST.Integration.Dto.WebApiResponse<DifferentValueConditionModel>> EditDifferentValueCondition(DifferentValueConditionModel model, object key);
        Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveDifferentValueCondition(object key);
    }
}
