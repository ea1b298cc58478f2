/*
 * Forwards budget-module requests from the web layer to the main back-end web API through an
 * injected IIntegrationManager. Each method looks up the base address of the current user's
 * MainAPI client when it is called. It then picks a route from ApiEndPoints, issues a single GET,
 * POST, PUT or DELETE, and returns the manager's WebApiResponse unchanged. The records covered are
 * budget heads, item categories, actual cost types, actual costs, dashboard comparisons, budget
 * items, expected employees, different values and their conditions. Apart from the manager
 * reference, no state is kept between calls, so the class itself imposes no order of calls.
 */
using Models.Base;
using Models.Budget;
using SST.Integration;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Budget
{
    using Models = global::Models;
    /// <summary>
    /// Implements IApiBudgetService as a thin pass-through with no validation, caching, retry or
    /// unwrapping. A failed call therefore reaches the caller either as whatever the WebApiResponse
    /// carries or as an exception thrown by the manager.
    /// </summary>
    public class ApiBudgetService : IApiBudgetService
    {
        /// <summary>
        /// The only state this class holds. It is set once in the constructor and shared by every
        /// method, so no request data is kept between calls.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        /// <summary>
        /// Receives the manager by injection. A null argument is stored as it is and would surface
        /// only on the first method call, as a NullReferenceException.
        /// </summary>
        public ApiBudgetService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }
        /// <summary>
        /// Fetches all budget heads with a GET on the BudgetHead route and no key. The base address
        /// is read from CommonHelper.CurrentUser on every call, so the target server follows
        /// whichever user is current at that moment.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetHeadModel>>> GetBudgetHead()
        {
            return await _integrationManager.Get<IList<BudgetHeadModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetHead);
        }

        /// <summary>
        /// Paged search. The QuickSearchModel is posted as the request body to the separate search
        /// route, not the BudgetHead route, and the server's PagingResult comes back inside the
        /// response. This class reads none of the paging or filter fields.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<BudgetHeadModel>>> GetBudgetHead_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<BudgetHeadModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetHeadSearch, search);
        }

        /// <summary>
        /// Single-record lookup on the same BudgetHead route as the list call, with the key handed
        /// to the manager to address one head. A caller holding a variable typed
        /// Dictionary&lt;string, object&gt; gets the filtered-list overload below instead, because
        /// overload resolution prefers the more specific parameter type.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetHeadModel>> GetBudgetHead(object key)
        {
            return await _integrationManager.Get<BudgetHeadModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetHead, key);
        }

        /// <summary>
        /// Filtered list. The caller's name/value pairs go to the manager along with the BudgetHead
        /// route, and the response is typed as a list, so callers should expect zero or more heads.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetHeadModel>>> GetBudgetHead(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetHeadModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetHead, dictionary);
        }

        /// <summary>
        /// Creates a head by POSTing the model to the BudgetHead route. The returned model is what
        /// the server sends back, so any values the server assigns should be read from the
        /// response, not from the argument.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetHeadModel>> AddBudgetHead(BudgetHeadModel model)
        {
            return await _integrationManager.Post<BudgetHeadModel, BudgetHeadModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetHead, model);
        }

        /// <summary>
        /// Updates a head with a PUT. The record is addressed by model.BudgetHeadCode, so the model
        /// must carry the code of an existing head; for example, a model with BudgetHeadCode 7
        /// targets head 7.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetHeadModel>> EditBudgetHead(BudgetHeadModel model, object key)
        {
            return await _integrationManager.Put<BudgetHeadModel, BudgetHeadModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetHead, model, model.BudgetHeadCode);
        }

        /// <summary>
        /// Deletes the head identified by key on the BudgetHead route. The bool payload reports the
        /// server's outcome and is not checked here.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetHead(object key)
        {
            return await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetHead, key);
        }

        /// <summary>
        /// Posts the whole head to the OpenCloseBudget action route. The result is only a bool, so
        /// a caller that needs the updated head must fetch it again with GetBudgetHead(key).
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> OpenCloseBudget(BudgetHeadModel model)
        {
            return await _integrationManager.Post<BudgetHeadModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.OpenCloseBudget, model);
        }

        /// <summary>
        /// Same shape as OpenCloseBudget but on the CancelUnCancelBudget route: the model is the
        /// request body and a bool is the only result.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CancelUnCancelBudget(BudgetHeadModel model)
        {
            return await _integrationManager.Post<BudgetHeadModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.CancelUnCancelBudget, model);
        }

        /// <summary>
        /// Posts the head to AddBudgetSalaryDetails. The model itself is the whole request, so
        /// whatever the server reads from it must already be filled in by the caller.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> AddBudgetSalaryDetails(BudgetHeadModel model)
        {
            return await _integrationManager.Post<BudgetHeadModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.AddBudgetSalaryDetails, model);
        }

        /// <summary>
        /// Posts the head to AddBudgetNumericBudgets, with the same contract as the other head
        /// actions: the model goes in as the body and a bool comes out.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> AddBudgetNumericBudgets(BudgetHeadModel model)
        {
            return await _integrationManager.Post<BudgetHeadModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.AddBudgetNumericBudgets, model);
        }

        /// <summary>
        /// Posts the source head to CopyBudgetHead. The bool result carries no identifier, so a
        /// caller that wants the resulting head has to locate it with a list or search call.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CopyBudgetHead(BudgetHeadModel model)
        {
            return await _integrationManager.Post<BudgetHeadModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.CopyBudgetHead, model);
        }

        /// <summary>
        /// Gets a List&lt;int&gt; for one head from the GetBudgetHeadMonthsList route, passing key
        /// in the single-key position. This returns the concrete List type, while the similar
        /// GetValidMonthsListForDifferentValue returns IList.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<int>>> GetBudgetHeadMonthsList(object key)
        {
            return await _integrationManager.Get<List<int>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetHeadMonthsList, key);
        }


        /// <summary>
        /// Fetches all budget item categories. This method and the ones after it repeat the head
        /// pattern (list, search, single get, add, edit and remove) against the BudgetItemCategory
        /// routes.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemCategoryModel>>> GetBudgetItemCategory()
        {
            return await _integrationManager.Get<IList<BudgetItemCategoryModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetItemCategory);
        }

        /// <summary>
        /// Paged category search, POSTing the QuickSearchModel to GetBudgetItemCategorySearch in
        /// the same way GetBudgetHead_Read does for heads.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<BudgetItemCategoryModel>>> GetBudgetItemCategory_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<BudgetItemCategoryModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetItemCategorySearch, search);
        }

        /// <summary>
        /// Reads one category by key on the BudgetItemCategory route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetItemCategoryModel>> GetBudgetItemCategory(object key)
        {
            return await _integrationManager.Get<BudgetItemCategoryModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetItemCategory, key);
        }

        /// <summary>
        /// Creates a category and returns the server's copy of it.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetItemCategoryModel>> AddBudgetItemCategory(BudgetItemCategoryModel model)
        {
            return await _integrationManager.Post<BudgetItemCategoryModel, BudgetItemCategoryModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetItemCategory, model);
        }

        /// <summary>
        /// Updates a category addressed by model.BudgetItemCategoryCode, so that code must be set
        /// on the model before the call.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetItemCategoryModel>> EditBudgetItemCategory(BudgetItemCategoryModel model, object key)
        {
            return await _integrationManager.Put<BudgetItemCategoryModel, BudgetItemCategoryModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetItemCategory, model, model.BudgetItemCategoryCode);
        }

        /// <summary>
        /// Deletes a category by key and returns the bool outcome without checking it.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetItemCategory(object key)
        {
            return await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetItemCategory, key);
        }


        /// <summary>
        /// Paged search of actual cost types, POSTing the QuickSearchModel to
        /// GetBudgetActualCostTypeSearch.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<BudgetActualCostTypeModel>>> GetBudgetActualCostType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<BudgetActualCostTypeModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetActualCostTypeSearch, search);
        }

        /// <summary>
        /// Unfiltered GET of every actual cost type on the BudgetActualCostType route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetActualCostTypeModel>>> GetBudgetActualCostType()
        {
            return await _integrationManager.Get<IList<BudgetActualCostTypeModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCostType);
        }

        /// <summary>
        /// Reads one actual cost type by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostTypeModel>> GetBudgetActualCostType(object key)
        {
            return await _integrationManager.Get<BudgetActualCostTypeModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCostType, key);
        }

        /// <summary>
        /// Lets callers pass a plain int by wrapping it in a one-entry dictionary under the fixed
        /// name "budgetItemCode"; for example, 15 becomes {"budgetItemCode": 15}. The string has to
        /// match what the GetCostTypesNotAssignedToBudgetItems route expects, so renaming it
        /// changes which parameter the server receives.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetActualCostTypeModel>>> GetCostTypesNotAssignedToBudgetItems(int budgetItemCode)
        {
            // A new dictionary is built on every call, so concurrent calls share no parameter
            // state.
            var dictionary = new Dictionary<string, object> { { "budgetItemCode", budgetItemCode } };
            return await _integrationManager.Get<IList<BudgetActualCostTypeModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetCostTypesNotAssignedToBudgetItems, dictionary);
        }

        /// <summary>
        /// Counterpart of the previous method, on the GetCostTypesAssignedToBudgetItems route. Both
        /// use the same parameter name, so for one budget item the two lists are requested with
        /// identical input.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetActualCostTypeModel>>> GetCostTypesAssignedToBudgetItems(int budgetItemCode)
        {
            var dictionary = new Dictionary<string, object> { { "budgetItemCode", budgetItemCode } };
            return await _integrationManager.Get<IList<BudgetActualCostTypeModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetCostTypesAssignedToBudgetItems, dictionary);
        }

        /// <summary>
        /// Creates an actual cost type and returns the server's model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostTypeModel>> AddBudgetActualCostType(BudgetActualCostTypeModel model)
        {
            return await _integrationManager.Post<BudgetActualCostTypeModel, BudgetActualCostTypeModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCostType, model);
        }

        /// <summary>
        /// Updates a cost type addressed by model.BudgetActualCostTypeCode, which must therefore be
        /// set.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostTypeModel>> EditBudgetActualCostType(BudgetActualCostTypeModel model, object key)
        {
            return await _integrationManager.Put<BudgetActualCostTypeModel, BudgetActualCostTypeModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCostType, model, model.BudgetActualCostTypeCode);
        }

        /// <summary>
        /// Deletes a cost type by key and returns the server's bool.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetActualCostType(object key)
        {
            return await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCostType, key);
        }


        /// <summary>
        /// Actual costs are searched with their own SearchBudgetActualCost body rather than
        /// QuickSearchModel, posted to GetBudgetActualCostSearch. This overload shares its name
        /// with the object-key read below, and a SearchBudgetActualCost argument binds here because
        /// that type is more specific than object.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<PagingResult<BudgetActualCostModel>>> GetBudgetActualCost(SearchBudgetActualCost search)
        {
            return await _integrationManager.Post<SearchBudgetActualCost, PagingResult<BudgetActualCostModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetActualCostSearch, search);
        }

        /// <summary>
        /// Reads one actual cost by key on the BudgetActualCost route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostModel>> GetBudgetActualCost(object key)
        {
            return await _integrationManager.Get<BudgetActualCostModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCost, key);
        }

        /// <summary>
        /// Creates an actual cost and returns the server's model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostModel>> AddBudgetActualCost(BudgetActualCostModel model)
        {
            return await _integrationManager.Post<BudgetActualCostModel, BudgetActualCostModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCost, model);
        }

        /// <summary>
        /// Updates an actual cost addressed by model.BudgetActualCostCode.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetActualCostModel>> EditBudgetActualCost(BudgetActualCostModel model, object key)
        {
            return await _integrationManager.Put<BudgetActualCostModel, BudgetActualCostModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCost, model, model.BudgetActualCostCode);
        }

        /// <summary>
        /// Deletes an actual cost by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetActualCost(object key)
        {
            return await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetActualCost, key);
        }


        /// <summary>
        /// Dashboard comparison grouped by item. The caller supplies every filter in the dictionary
        /// and this method adds none, so an empty dictionary sends the request with no filters.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetDashboardModel>>> GetBudgetDashboardGetBudgetCompareByItem(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetDashboardModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetDashboardGetBudgetCompareByItem, dictionary);
        }

        /// <summary>
        /// Month-grouped comparison, with the same dictionary contract and BudgetDashboardModel
        /// rows as the item version; only the route differs.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetDashboardModel>>> GetBudgetDashboardGetBudgetCompareByMonth(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetDashboardModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetDashboardGetBudgetCompareByMonth, dictionary);
        }

        /// <summary>
        /// Detail rows behind the item comparison, read from the
        /// BudgetDashboardGetBudgetCompareByItemDetails route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetDashboardModel>>> GetBudgetDashboardGetBudgetCompareByItemDetails(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetDashboardModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetDashboardGetBudgetCompareByItemDetails, dictionary);
        }

        /// <summary>
        /// Detail rows behind the month comparison. All four dashboard calls return
        /// IList&lt;BudgetDashboardModel&gt;, so one row type serves both the summary and the
        /// detail reads.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetDashboardModel>>> GetBudgetDashboardGetBudgetCompareByMonthDetails(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetDashboardModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetDashboardGetBudgetCompareByMonthDetails, dictionary);
        }


        /// <summary>
        /// Budget items filtered by the caller's dictionary on the GetBudgetItems list route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetBudgetItems(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetItemModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetItems, dictionary);
        }

        /// <summary>
        /// Passes budgetHeadCode as a bare int in the key position. It is not a named dictionary
        /// entry, unlike the budgetItemCode parameter of the cost-type methods above.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetBudgetItemsNotBasedOnSalary(int budgetHeadCode)
        {
            return await _integrationManager.Get<IList<BudgetItemModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetItemsNotBasedOnSalary, budgetHeadCode);
        }

        /// <summary>
        /// Reads one budget item by key on the singular BudgetItem route. Item reads and edits use
        /// this route, which is separate from the GetBudgetItems list route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetItemModel>> GetBudgetItem(object key)
        {
            return await _integrationManager.Get<BudgetItemModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetItem, key);
        }

        /// <summary>
        /// Employee detail rows filtered by the caller's dictionary on the BudgetEmployeeDetail
        /// route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetEmployeeDetailModel>>> GetBudgetEmployeeDetail(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetEmployeeDetailModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetEmployeeDetail, dictionary);
        }

        /// <summary>
        /// Saves a batch by POSTing the whole list in one request to the same BudgetEmployeeDetail
        /// route used for reading, and returns the server's list. No check is made here, so an
        /// empty list is still sent.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<List<BudgetEmployeeDetailModel>>> SaveBudgetEmployeeDetails(List<BudgetEmployeeDetailModel> model)
        {
            return await _integrationManager.Post<List<BudgetEmployeeDetailModel>, List<BudgetEmployeeDetailModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetEmployeeDetail, model);
        }

        /// <summary>
        /// Budget items have no add or remove call in this class, only this update, which is
        /// addressed by model.BudgetItemCode.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetItemModel>> EditBudgetItem(BudgetItemModel model, object key)
        {
            return await _integrationManager.Put<BudgetItemModel, BudgetItemModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetItem, model, model.BudgetItemCode);
        }

        /// <summary>
        /// Posts the item to CloseBudgetItem and returns only a bool. OpenBudgetItem below uses its
        /// own route rather than sharing this one.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CloseBudgetItem(BudgetItemModel model)
        {
            return await _integrationManager.Post<BudgetItemModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.CloseBudgetItem, model);
        }

        /// <summary>
        /// Posts the item to OpenBudgetItem and returns only the bool outcome.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> OpenBudgetItem(BudgetItemModel model)
        {
            return await _integrationManager.Post<BudgetItemModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.OpenBudgetItem, model);
        }

        /// <summary>
        /// Posts the item to CalculateBudgetItem. Only a bool comes back, so any computed figures
        /// have to be fetched by a later read.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CalculateBudgetItem(BudgetItemModel model)
        {
            return await _integrationManager.Post<BudgetItemModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.CalculateBudgetItem, model);
        }

        /// <summary>
        /// Posts the item to CancelBudgetItemCalculation, the route named as the reverse of
        /// CalculateBudgetItem, and returns a bool.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> CancelBudgetItemCalculation(BudgetItemModel model)
        {
            return await _integrationManager.Post<BudgetItemModel, bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.CancelBudgetItemCalculation, model);
        }


        /// <summary>
        /// Items filtered by the caller's dictionary on the GetCalculatedBudgetItems route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetCalculatedBudgetItems(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetItemModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetCalculatedBudgetItems, dictionary);
        }

        /// <summary>
        /// Same dictionary contract, on the GetClosedBudgetItems route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetClosedBudgetItems(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetItemModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetClosedBudgetItems, dictionary);
        }

        /// <summary>
        /// Same dictionary contract, on GetBudgetItemsComparedToActualCost. The rows are still
        /// BudgetItemModel, not the dashboard model used for the comparison charts above.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetItemModel>>> GetBudgetItemsComparedToActualCost(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<BudgetItemModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetItemsComparedToActualCost, dictionary);
        }

        /// <summary>
        /// Reads one expected employee by key. The plural BudgetExpectedEmployees route constant is
        /// shared by this get and by add, edit and remove.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetExpectedEmployeeModel>> GetBudgetExpectedEmployee(object key)
        {
            return await _integrationManager.Get<BudgetExpectedEmployeeModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetExpectedEmployees, key);
        }

        /// <summary>
        /// Lists the expected employees for a head, passing the int code in the key position.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetExpectedEmployeeModel>>> GetBudgetExpectedEmployeesByBudgetHeadCode(int budgetHeadCode)
        {
            return await _integrationManager.Get<IList<BudgetExpectedEmployeeModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetExpectedEmployeesByBudgetHeadCode, budgetHeadCode);
        }

        /// <summary>
        /// Like the previous call, but keyed by a numeric-budget code and sent to its own route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<BudgetExpectedEmployeeModel>>> GetBudgetExpectedEmployeesByBudgetNumericBudgetCode(int budgetNumericBudgetCode)
        {
            return await _integrationManager.Get<IList<BudgetExpectedEmployeeModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetBudgetExpectedEmployeesByBudgetNumericBudgetCode, budgetNumericBudgetCode);
        }

        /// <summary>
        /// Creates an expected employee and returns the server's model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetExpectedEmployeeModel>> AddBudgetExpectedEmployee(BudgetExpectedEmployeeModel model)
        {
            return await _integrationManager.Post<BudgetExpectedEmployeeModel, BudgetExpectedEmployeeModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetExpectedEmployees, model);
        }

        /// <summary>
        /// Updates an expected employee addressed by model.BudgetExpectedEmployeeCode.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetExpectedEmployeeModel>> EditBudgetExpectedEmployee(BudgetExpectedEmployeeModel model, object key)
        {
            return await _integrationManager.Put<BudgetExpectedEmployeeModel, BudgetExpectedEmployeeModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetExpectedEmployees, model, model.BudgetExpectedEmployeeCode);
        }

        /// <summary>
        /// Deletes an expected employee by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveBudgetExpectedEmployee(object key)
        {
            return await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.BudgetExpectedEmployees, key);
        }


        /// <summary>
        /// Returns a single BudgetNumericBudgetModel, not a list, for the caller's dictionary on
        /// the GetPositionSectionData route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<BudgetNumericBudgetModel>> GetPositionSectionData(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<BudgetNumericBudgetModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetPositionSectionData, dictionary);
        }


        /// <summary>
        /// Lists the different values for one budget item by sending the int to the
        /// GetDifferentValueByBudgetItem route, not the DifferentValue route used by the calls
        /// below.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<DifferentValueModel>>> GetDifferentValues(int budgetItemCode)
        {
            return await _integrationManager.Get<IList<DifferentValueModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetDifferentValueByBudgetItem, budgetItemCode);
        }

        /// <summary>
        /// Reads one different value by key on the DifferentValue route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<DifferentValueModel>> GetDifferentValue(object key)
        {
            return await _integrationManager.Get<DifferentValueModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValue, key);
        }

        /// <summary>
        /// Dictionary overload on the same DifferentValue route, typed to return one model rather
        /// than a list, unlike the dictionary reads for heads and items. An argument typed as a
        /// Dictionary binds here rather than to the object-key overload above.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<DifferentValueModel>> GetDifferentValue(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<DifferentValueModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValue, dictionary);
        }

        /// <summary>
        /// Creates a different value and returns the server's model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<DifferentValueModel>> AddDifferentValue(DifferentValueModel model)
        {
            return await _integrationManager.Post<DifferentValueModel, DifferentValueModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValue, model);
        }

        /// <summary>
        /// Updates a different value addressed by model.DifferentValueCode.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<DifferentValueModel>> EditDifferentValue(DifferentValueModel model, object key)
        {
            return await _integrationManager.Put<DifferentValueModel, DifferentValueModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValue, model, model.DifferentValueCode);
        }

        /// <summary>
        /// Deletes a different value by key.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveDifferentValue(object key)
        {
            return await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValue, key);
        }


        /// <summary>
        /// Gets an integer list from GetValidMonthsListForDifferentValue, selected by the caller's
        /// dictionary.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<int>>> GetValidMonthsListForDifferentValue(Dictionary<string, object> dictionary)
        {
            return await _integrationManager.Get<IList<int>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetValidMonthsListForDifferentValue, dictionary);
        }


        /// <summary>
        /// Lists the conditions of one different value, passing its int code in the key position.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<IList<DifferentValueConditionModel>>> GetDifferentValueConditions(int differentValueCode)
        {
            return await _integrationManager.Get<IList<DifferentValueConditionModel>>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.GetDifferentValueConditions, differentValueCode);
        }

        /// <summary>
        /// Reads one condition by key on the DifferentValueCondition route.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<DifferentValueConditionModel>> GetDifferentValueCondition(object key)
        {
            return await _integrationManager.Get<DifferentValueConditionModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValueCondition, key);
        }

        /// <summary>
        /// Creates a condition and returns the server's model.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<DifferentValueConditionModel>> AddDifferentValueCondition(DifferentValueConditionModel model)
        {
            return await _integrationManager.Post<DifferentValueConditionModel, DifferentValueConditionModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValueCondition, model);
        }

        /// <summary>
        /// Updates a condition addressed by model.DifferentValueConditionCode.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<DifferentValueConditionModel>> EditDifferentValueCondition(DifferentValueConditionModel model, object key)
        {
            return await _integrationManager.Put<DifferentValueConditionModel, DifferentValueConditionModel>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValueCondition, model, model.DifferentValueConditionCode);
        }

        /// <summary>
        /// Deletes a condition by key and returns the server's bool unchecked.
        /// </summary>
        public async Task<SST.Integration.Dto.WebApiResponse<bool>> RemoveDifferentValueCondition(object key)
        {
            return await _integrationManager.Delete<bool>(ERPWeb.Helper.CommonHelper.CurrentUser.Client.GetApiByKey(Models.SSTWebClients.ClientApi.MainAPI), ApiEndPoints.DifferentValueCondition, key);
        }
    }
}
