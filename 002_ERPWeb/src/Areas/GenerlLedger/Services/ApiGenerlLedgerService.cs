/*
 * Forwards general-ledger requests from the web layer to the ERP service through the injected
 * IIntegrationManager, one method per operation. Each method resolves the ERP base address from
 * CommonHelper.CurrentUser at the moment it is called, picks an ApiEndPoints constant, and passes
 * a model, a key or a parameter dictionary, always with addTokenToHeaders set to true. Reads by
 * key and deletes send the caller's key, while edits send the code read from the model. Dates are
 * sent as strings built with one shared format. FinancialTransactionPosting and its cancel
 * counterpart pick their endpoint from the transaction type before posting.
 */
using ERPWeb.Areas.GenerlLedger.IServices;
using Models.Base;
using Models.ERP.Common;
using Models.ERP.GL;
using ERPWeb.Helper;
using Models.SSTWebClients;
using SharedKernel;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.GenerlLedger.Services
{
    using Models = global::Models;
    /// <summary>
    /// Apart from _integrationManager it holds no state, so one instance can serve many calls. Each
    /// member awaits exactly one integration call and hands back the WebApiResponse unchanged,
    /// without checking success flags or data. An exception from the manager, or from the
    /// CommonHelper.CurrentUser lookup that builds the address, propagates to the caller through
    /// the await.
    /// </summary>
    public class ApiGenerlLedgerService : IApiGenerlLedgerService
    {
        /// <summary>
        /// The only dependency. It is set once in the constructor and read by every request method;
        /// nothing here reassigns it.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        /// <summary>
        /// Shared by every date parameter this class sends. MM and dd are zero-padded, so month 3,
        /// day 5 renders as 03/05. HH is the 24-hour clock, so 2 PM renders as 14. In .NET custom
        /// formats the / and : characters are replaced by the current culture's date and time
        /// separators, so the exact text depends on the thread culture.
        /// </summary>
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";

        /// <summary>
        /// Stores the manager as given, with no null check. A null argument only fails once a
        /// request method dereferences _integrationManager.
        /// </summary>
        public ApiGenerlLedgerService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }

        #region CostCenterChart
        /// <summary>
        /// Add new CostCenterChart
        /// </summary>
        /// <param name="model">CostCenterChart to add</param>
        /// <returns>Added CostCenterChart</returns>
        public async Task<WebApiResponse<CostCenterChartModel>> AddCostCenterChart(CostCenterChartModel model) =>
            await _integrationManager.Post<CostCenterChartModel, CostCenterChartModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChart, model, addTokenToHeaders: true);

        /// <summary>
        /// Edit CostCenterChart
        /// </summary>
        /// <param name="model">CostCenterChart to edit</param>
        /// <returns>Updated CostCenterChart</returns>
        public async Task<WebApiResponse<CostCenterChartModel>> EditCostCenterChart(CostCenterChartModel model, object key) =>
            await _integrationManager.Put<CostCenterChartModel, CostCenterChartModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChart, model, model.CostCenterChartCode, addTokenToHeaders: true);

        /// <summary>
        /// Get all CostCenterChart.
        /// </summary>
        /// <returns>CostCenterChart List</returns>
        public async Task<WebApiResponse<IList<CostCenterChartModel>>> GetCostCenterChart() =>
            await _integrationManager.Get<IList<CostCenterChartModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChart, addTokenToHeaders: true);

        /// <summary>
        /// Get CostCenterChart by key
        /// </summary>
        /// <param name="key">CostCenterChart key</param>
        /// <returns>CostCenterChart</returns>
        public async Task<WebApiResponse<CostCenterChartModel>> GetCostCenterChart(object key) =>
            await _integrationManager.Get<CostCenterChartModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChart, key, addTokenToHeaders: true);

        /// <summary>
        /// The dictionary key comes from nameof(parentId), so the server receives the literal name
        /// parentId, and renaming the parameter changes what is sent. A null parentId still goes
        /// into the dictionary as a null value rather than being left out. The answer is typed as a
        /// whole CostCenterChartModel, not the bare string that the journal-type and supplier
        /// serial methods return.
        /// </summary>
        public async Task<WebApiResponse<CostCenterChartModel>> GetNextCostCenterChartSerialNo(int? parentId) =>
            await _integrationManager.Get<CostCenterChartModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetNextCostCenterChartSerialNo, new Dictionary<string, object> { { nameof(parentId), parentId } },
                addTokenToHeaders: true);


        /// <summary>
        /// Deletes on the same endpoint that add, edit and the reads use. The object key is passed
        /// through untouched, and the bool in the response is whatever the service reports.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCostCenterChart(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChart, key, addTokenToHeaders: true);

        /// <summary>
        /// Sends no parameters and does no local filtering. Any selection implied by the name is
        /// made by the ERP side behind GetCostCenterChartsNotMain, separately from the full list
        /// that GetCostCenterChart() returns.
        /// </summary>
        public async Task<WebApiResponse<IList<CostCenterChartModel>>> GetCostCenterChartsNotMain() =>
               await _integrationManager.Get<IList<CostCenterChartModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                   ApiEndPoints.GetCostCenterChartsNotMain, addTokenToHeaders: true);

        #endregion

        #region AccountsChart
        /// <summary>
        /// Add new AccountsChart
        /// </summary>
        /// <param name="model">AccountsChart to add</param>
        /// <returns>Added AccountsChart</returns>
        public async Task<WebApiResponse<AccountsChartModel>> AddAccountsChart(AccountsChartModel model) =>
            await _integrationManager.Post<AccountsChartModel, AccountsChartModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChart, model, addTokenToHeaders: true);

        /// <summary>
        /// Edit AccountsChart
        /// </summary>
        /// <param name="model">AccountsChart to edit</param>
        /// <returns>Updated AccountsChart</returns>
        public async Task<WebApiResponse<AccountsChartModel>> EditAccountsChart(AccountsChartModel model, object key) =>
            await _integrationManager.Put<AccountsChartModel, AccountsChartModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChart, model, model.AccountsChartCode, addTokenToHeaders: true);

        /// <summary>
        /// Get all AccountsChart.
        /// </summary>
        /// <returns>AccountsChart List</returns>
        public async Task<WebApiResponse<IList<AccountsChartModel>>> GetAccountsChart() =>
            await _integrationManager.Get<IList<AccountsChartModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChart, addTokenToHeaders: true);

        /// <summary>
        /// A list from its own endpoint, distinct from the full AccountsChart list above. The
        /// vendor, customer and not-customer-not-vendor variants further down follow the same shape
        /// with different endpoints.
        /// </summary>
        public async Task<WebApiResponse<IList<AccountsChartModel>>> GetAccountsChartNotMain() =>
                await _integrationManager.Get<IList<AccountsChartModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                    ApiEndPoints.GetAccountsChartNotMain, addTokenToHeaders: true);

        /// <summary>
        /// Get AccountsChart by key
        /// </summary>
        /// <param name="key">AccountsChart key</param>
        /// <returns>AccountsChart</returns>
        public async Task<WebApiResponse<AccountsChartModel>> GetAccountsChart(object key) =>
            await _integrationManager.Get<AccountsChartModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChart, key, addTokenToHeaders: true);
        /// <summary>
        /// Built like GetNextCostCenterChartSerialNo but with the words in a different order in its
        /// name. The key sent is still parentId via nameof, a null parent is still sent as a null
        /// value, and the reply is a full AccountsChartModel.
        /// </summary>
        public async Task<WebApiResponse<AccountsChartModel>> GetAccountsChartNextSerialNo(int? parentId) =>
            await _integrationManager.Get<AccountsChartModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetNextAccountsChartSerialNo, new Dictionary<string, object> { { nameof(parentId), parentId } },
                addTokenToHeaders: true);


        /// <summary>
        /// Uses the AccountsChart endpoint with the caller's key. Unlike the edit method, nothing
        /// here reads the code from a model.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveAccountsChart(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChart, key, addTokenToHeaders: true);

        /// <summary>
        /// A lookup read with no parameters. Its endpoint constant AccountsChartFollowList sits
        /// beside the accounts-chart endpoints, but the result is a list of FollowListModel, not
        /// chart rows.
        /// </summary>
        public async Task<WebApiResponse<IList<FollowListModel>>> GetFollowList() =>
            await _integrationManager.Get<IList<FollowListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChartFollowList, addTokenToHeaders: true);
        /// <summary>
        /// Returns CostCenterStatusModel items from the AccountsChartCostCenterStatus endpoint. It
        /// sends no parameters, so the server decides the full content of the list.
        /// </summary>
        public async Task<WebApiResponse<IList<CostCenterStatusModel>>> GetCostCenterStatus() =>
            await _integrationManager.Get<IList<CostCenterStatusModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChartCostCenterStatus, addTokenToHeaders: true);
        /// <summary>
        /// One of three parameterless variants, with 156 and 160, that differ only in their
        /// endpoint constant. All three return AccountsChartModel lists, so callers tell them apart
        /// by which method they call, not by the data type.
        /// </summary>
        public async Task<WebApiResponse<IList<AccountsChartModel>>> GetVendorsAccountsChartNotMain() =>
               await _integrationManager.Get<IList<AccountsChartModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                   ApiEndPoints.GetVendorsAccountsChartNotMain, addTokenToHeaders: true);
        /// <summary>
        /// Same shape as the vendor variant above; only the endpoint constant changes.
        /// </summary>
        public async Task<WebApiResponse<IList<AccountsChartModel>>> GetCustomersAccountsChartNotMain() =>
               await _integrationManager.Get<IList<AccountsChartModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                   ApiEndPoints.GetCustomersAccountsChartNotMain, addTokenToHeaders: true);
        /// <summary>
        /// The third variant, on the GetNotCustomersNotVendorsAccountsChartNotMain endpoint. Any
        /// split between customers, vendors and the rest is made by the server, not by this code.
        /// </summary>
        public async Task<WebApiResponse<IList<AccountsChartModel>>> GetNotCustomersNotVendorsAccountsChartNotMain() =>
               await _integrationManager.Get<IList<AccountsChartModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                   ApiEndPoints.GetNotCustomersNotVendorsAccountsChartNotMain, addTokenToHeaders: true);

        /// <summary>
        /// A lookup list returned as LookupModel. It shares that type with the journal-status and
        /// cash-transaction lookups that follow.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetAccountsChartCategories() =>
               await _integrationManager.Get<IList<LookupModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                   ApiEndPoints.GetAccountsChartCategories, addTokenToHeaders: true);
        /// <summary>
        /// A parameterless LookupModel read. It sits in the accounts-chart region even though its
        /// endpoint is named for journal status.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetJournalStatus() =>
                await _integrationManager.Get<IList<LookupModel>>(
                    CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                    ApiEndPoints.GetJournalStatus, addTokenToHeaders: true);
        /// <summary>
        /// Lookup values for cash-transaction target types, read with no parameters.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetCashTransactionTargetType() =>
            await _integrationManager.Get<IList<LookupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCashTransactionTargetType, addTokenToHeaders: true);
        /// <summary>
        /// Lookup values for cash-transaction types, returned as LookupModel.
        /// GetCashTransactionTypesList further down returns CashTransactionTypeModel from a
        /// different endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetCashTransactionType() =>
            await _integrationManager.Get<IList<LookupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCashTransactionType, addTokenToHeaders: true);

        /// <summary>
        /// The key is the string literal categoryCode, not nameof, so the capitalised parameter
        /// name CategoryCode does not reach the server and renaming the parameter changes nothing
        /// on the wire. A null CategoryCode is sent as a null value.
        /// </summary>
        public async Task<WebApiResponse<IList<AccountsChartModel>>> GetAccountsChartNotMainByCategoryCode(int? CategoryCode) =>
            await _integrationManager.Get<IList<AccountsChartModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetAccountsChartNotMainByCategoryCode, new Dictionary<string, object> { { "categoryCode", CategoryCode } }, addTokenToHeaders: true);
        /// <summary>
        /// The int parameter cannot be null, so a value is always sent, under the name
        /// accountChartCode from nameof. The endpoint constant used is
        /// GetCategoryCodeByAccountChartCode.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetCategoriesByAccountChartCode(int accountChartCode) =>
            await _integrationManager.Get<IList<LookupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCategoryCodeByAccountChartCode, new Dictionary<string, object> { { nameof(accountChartCode), accountChartCode } }, addTokenToHeaders: true);

        #endregion

        #region JournalType
        /// <summary>
        /// Paged reads go through Post with the search model, not through Get. Every *_Read and
        /// *Paged method in this class follows that pattern. The reply wraps the page in
        /// PagingResult&lt;JournalTypeModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<JournalTypeModel>>> GetJournalType_Read(QuickSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<JournalTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetJournalTypePaged, search, addTokenToHeaders: true);

        /// <summary>
        /// Get all JournalType
        /// </summary>
        /// <returns>JournalType List</returns>
        public async Task<WebApiResponse<IList<JournalTypeModel>>> GetJournalType() =>
            await _integrationManager.Get<IList<JournalTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalType, addTokenToHeaders: true);


        /// <summary>
        /// Posts a PostedFileDataModel and expects the same type back. Callers read the import
        /// outcome from the returned Data, not from the model they passed in.
        /// </summary>
        public async Task<WebApiResponse<PostedFileDataModel>> ImportJournalTypeFromFile(PostedFileDataModel model) =>
            await _integrationManager.Post<PostedFileDataModel, PostedFileDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                 ApiEndPoints.ImportJournalTypeFromFile, model, addTokenToHeaders: true);

        /// <summary>
        /// A Get with no parameters. The template file comes back inside a PostedFileDataModel, the
        /// same type the import method sends.
        /// </summary>
        public async Task<WebApiResponse<PostedFileDataModel>> DownloadJournalTypeTemplateFile() =>
            await _integrationManager.Get<PostedFileDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.DownloadJournalTypeTemplateFile, addTokenToHeaders: true);

        /// <summary>
        /// Get JournalType by key
        /// </summary>
        /// <param name="key">JournalType key</param>
        /// <returns>JournalType</returns>
        public async Task<WebApiResponse<JournalTypeModel>> GetJournalType(object key) =>
            await _integrationManager.Get<JournalTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalType, key, addTokenToHeaders: true);

        /// <summary>
        /// Add new JournalType
        /// </summary>
        /// <param name="model">JournalType to add</param>
        /// <returns>Added JournalType</returns>
        public async Task<WebApiResponse<JournalTypeModel>> AddJournalType(JournalTypeModel model) =>
            await _integrationManager.Post<JournalTypeModel, JournalTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalType, model, addTokenToHeaders: true);

        /// <summary>
        /// Edit JournalType
        /// </summary>
        /// <param name="model">JournalType to edit</param>
        /// <returns>Updated JournalType</returns>
        public async Task<WebApiResponse<JournalTypeModel>> EditJournalType(JournalTypeModel model, object key) =>
            await _integrationManager.Put<JournalTypeModel, JournalTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalType, model, model.JournalTypeCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes by the caller's key on the JournalType endpoint and returns the service's bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveJournalType(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalType, key, addTokenToHeaders: true);

        /// <summary>
        /// Unlike the chart serial methods it takes no parent and returns a plain string, not a
        /// model.
        /// </summary>
        public async Task<WebApiResponse<string>> GetJournalTypeNextSerialNo() =>
             await _integrationManager.Get<string>(
                 CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                 ApiEndPoints.GetJournalTypeNextSerialNo, addTokenToHeaders: true);

        /// <summary>
        /// Get JournalTypeList
        /// </summary>
        /// <returns>JournalType List</returns>
        public async Task<WebApiResponse<IList<JournalTypeModel>>> GetJournalTypeList() =>
            await _integrationManager.Get<IList<JournalTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetJournalTypeList, addTokenToHeaders: true);

        #endregion

        #region TaxesType
        /// <summary>
        /// Paged read on the TaxesTypePaged endpoint. That constant is named without the Get prefix
        /// used by most other paged endpoints here.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<TaxesTypeModel>>> GetTaxesType_Read(QuickSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<TaxesTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.TaxesTypePaged, search, addTokenToHeaders: true);

        /// <summary>
        /// Get all TaxesType
        /// </summary>
        /// <returns>TaxesType List</returns>
        public async Task<WebApiResponse<IList<TaxesTypeModel>>> GetTaxesType() =>
            await _integrationManager.Get<IList<TaxesTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.TaxesType, addTokenToHeaders: true);

        /// <summary>
        /// Returns a concrete List&lt;TaxesTypeModel&gt;, while GetTaxesType() returns IList from
        /// the TaxesType endpoint. Callers that need List methods depend on this signature.
        /// </summary>
        public async Task<WebApiResponse<List<TaxesTypeModel>>> GetTaxesTypeList() =>
           await _integrationManager.Get<List<TaxesTypeModel>>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.GetTaxesTypeList, addTokenToHeaders: true);

        /// <summary>
        /// Get TaxesType by key
        /// </summary>
        /// <param name="key">TaxesType key</param>
        /// <returns>TaxesType</returns>
        public async Task<WebApiResponse<TaxesTypeModel>> GetTaxesType(object key) =>
            await _integrationManager.Get<TaxesTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.TaxesType, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts the new TaxesTypeModel to the same endpoint used for reads and deletes.
        /// </summary>
        public async Task<WebApiResponse<TaxesTypeModel>> AddTaxesType(TaxesTypeModel model) =>
            await _integrationManager.Post<TaxesTypeModel, TaxesTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.TaxesType, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.TaxesTypeCode; the key argument does not reach the call.
        /// </summary>
        public async Task<WebApiResponse<TaxesTypeModel>> EditTaxesType(TaxesTypeModel model, object key) =>
            await _integrationManager.Put<TaxesTypeModel, TaxesTypeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.TaxesType, model, model.TaxesTypeCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes by the caller's key and returns the service's bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveTaxesType(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.TaxesType, key, addTokenToHeaders: true);
        #endregion

        #region Safe
        /// <summary>
        /// The generic input type is QuickSearchModel while the parameter is SafeSearchModel. The
        /// call compiles only because SafeSearchModel converts implicitly to QuickSearchModel, so
        /// changing how the two types relate breaks this line.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SafeModel>>> GetSafe_Read(SafeSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<SafeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetSafePaged, search, addTokenToHeaders: true);

        /// <summary>
        /// Full list from the Safe endpoint. GetSafeList at the end of this region uses a separate
        /// endpoint but returns the same element type.
        /// </summary>
        public async Task<WebApiResponse<IList<SafeModel>>> GetSafe() =>
            await _integrationManager.Get<IList<SafeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Safe, addTokenToHeaders: true);
        /// <summary>
        /// Same import pattern as the journal-type import: a PostedFileDataModel in both
        /// directions, on an endpoint of its own.
        /// </summary>
        public async Task<WebApiResponse<PostedFileDataModel>> ImportSafeFromFile(PostedFileDataModel model) =>
            await _integrationManager.Post<PostedFileDataModel, PostedFileDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                 ApiEndPoints.ImportSafeFromFile, model, addTokenToHeaders: true);

        /// <summary>
        /// Parameterless template download returned inside a PostedFileDataModel.
        /// </summary>
        public async Task<WebApiResponse<PostedFileDataModel>> DownloadSafeTemplateFile() =>
            await _integrationManager.Get<PostedFileDataModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.DownloadSafeTemplateFile, addTokenToHeaders: true);

        /// <summary>
        /// Single SafeModel by key. It shares the Safe endpoint with the list read and differs only
        /// by passing the key.
        /// </summary>
        public async Task<WebApiResponse<SafeModel>> GetSafe(object key) =>
            await _integrationManager.Get<SafeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Safe, key, addTokenToHeaders: true);


        /// <summary>
        /// Posts the new SafeModel and returns what the service sends back.
        /// </summary>
        public async Task<WebApiResponse<SafeModel>> AddSafe(SafeModel model) =>
            await _integrationManager.Post<SafeModel, SafeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Safe, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.SafeCode, so the model must carry the code of the record
        /// being changed.
        /// </summary>
        public async Task<WebApiResponse<SafeModel>> EditSafe(SafeModel model, object key) =>
            await _integrationManager.Put<SafeModel, SafeModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Safe, model, model.SafeCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes by the caller's key on the Safe endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveSafe(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Safe, key, addTokenToHeaders: true);
        /// <summary>
        /// A list from GetSafeList, kept separate from the Safe endpoint's full read; the two may
        /// return different sets.
        /// </summary>
        public async Task<WebApiResponse<IList<SafeModel>>> GetSafeList() =>
               await _integrationManager.Get<IList<SafeModel>>(
                   CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                   ApiEndPoints.GetSafeList, addTokenToHeaders: true);
        #endregion

        #region Bank 
        /// <summary>
        /// Paged bank read on the GetBankPaged endpoint, with a plain QuickSearchModel as input.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<BankModel>>> GetBank_Read(QuickSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<BankModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetBankPaged, search, addTokenToHeaders: true);
        /// <summary>
        /// Full BankModel list from the Bank endpoint, with no parameters.
        /// </summary>
        public async Task<WebApiResponse<IList<BankModel>>> GetBank() =>
            await _integrationManager.Get<IList<BankModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Bank, addTokenToHeaders: true);

        /// <summary>
        /// Single bank by key from the Bank endpoint.
        /// </summary>
        public async Task<WebApiResponse<BankModel>> GetBank(object key) =>
            await _integrationManager.Get<BankModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Bank, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts the new BankModel to the Bank endpoint.
        /// </summary>
        public async Task<WebApiResponse<BankModel>> AddBank(BankModel model) =>
            await _integrationManager.Post<BankModel, BankModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Bank, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.BankCode, so the model must carry that code.
        /// </summary>
        public async Task<WebApiResponse<BankModel>> EditBank(BankModel model, object key) =>
            await _integrationManager.Put<BankModel, BankModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Bank, model, model.BankCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes by the caller's key and returns the service's bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveBank(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Bank, key, addTokenToHeaders: true);

        /// <summary>
        /// Returns BankListModel, not BankModel, so list screens get a different shape from the
        /// full bank read.
        /// </summary>
        public async Task<WebApiResponse<IList<BankListModel>>> GetBankList() =>
            await _integrationManager.Get<IList<BankListModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetBankList, addTokenToHeaders: true);

        /// <summary>
        /// Sends the nullable code under the name bankAccountCode via nameof; a null code is sent
        /// as a null value. The reply is a single BanksAccountModel from GetBankAccountByCode.
        /// </summary>
        public async Task<WebApiResponse<BanksAccountModel>> GetBankAccount(int? bankAccountCode) =>
            await _integrationManager.Get<BanksAccountModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetBankAccountByCode, new Dictionary<string, object> { { nameof(bankAccountCode), bankAccountCode } },
                addTokenToHeaders: true);

        #endregion

        #region Beginning Work Permission
        /// <summary>
        /// Reads the GeneralPreparation settings as a list from the same endpoint that the save
        /// method posts to.
        /// </summary>
        public async Task<WebApiResponse<IList<GeneralPreparationModel>>> GetGeneralPreparation() =>
            await _integrationManager.Get<IList<GeneralPreparationModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GeneralPreparation, addTokenToHeaders: true);

        /// <summary>
        /// Save is a single Post to the GeneralPreparation endpoint. There is no separate add or
        /// edit path here, so whether the model creates or updates a record is left to the service.
        /// </summary>
        public async Task<WebApiResponse<GeneralPreparationModel>> SaveGeneralPreparation(GeneralPreparationModel model) =>
            await _integrationManager.Post<GeneralPreparationModel, GeneralPreparationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                 ApiEndPoints.GeneralPreparation, model, addTokenToHeaders: true);

        #endregion

        #region Journal Entry
        /// <summary>
        /// Unpaged search. It posts the same SearchJournalHeaderModel as GetJournalHeader_Read but
        /// on the SearchJournalHeadersList endpoint and gets a plain list back.
        /// </summary>
        public async Task<WebApiResponse<IList<JournalHeaderModel>>> SearchJournalHeaders(SearchJournalHeaderModel search) =>
             await _integrationManager.Post<SearchJournalHeaderModel, IList<JournalHeaderModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearchJournalHeadersList, search, addTokenToHeaders: true);

        /// <summary>
        /// Paged version of the journal header search. It takes the same search type and returns
        /// PagingResult&lt;JournalHeaderModel&gt;.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<JournalHeaderModel>>> GetJournalHeader_Read(SearchJournalHeaderModel search) =>
            await _integrationManager.Post<SearchJournalHeaderModel, PagingResult<JournalHeaderModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeaderPaged, search, addTokenToHeaders: true);

        /// <summary>
        /// Full journal header list with no filter.
        /// </summary>
        public async Task<WebApiResponse<IList<JournalHeaderModel>>> GetJournalHeader() =>
            await _integrationManager.Get<IList<JournalHeaderModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeader, addTokenToHeaders: true);

        /// <summary>
        /// Single journal header by key from the JournalHeader endpoint.
        /// </summary>
        public async Task<WebApiResponse<JournalHeaderModel>> GetJournalHeader(object key) =>
            await _integrationManager.Get<JournalHeaderModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeader, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts to the JournalHeader endpoint. The draft path below sends the same model type to a
        /// different endpoint.
        /// </summary>
        public async Task<WebApiResponse<JournalHeaderModel>> AddJournalHeader(JournalHeaderModel model) =>
            await _integrationManager.Post<JournalHeaderModel, JournalHeaderModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeader, model, addTokenToHeaders: true);
        /// <summary>
        /// Differs from AddJournalHeader only in the endpoint, JournalHeaderSaveDraft. Choosing
        /// between the two methods is how a caller picks draft or normal saving.
        /// </summary>
        public async Task<WebApiResponse<JournalHeaderModel>> AddJournalHeaderDraft(JournalHeaderModel model) =>
            await _integrationManager.Post<JournalHeaderModel, JournalHeaderModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeaderSaveDraft, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.JournalHeaderCode, so the model must already carry the
        /// header code.
        /// </summary>
        public async Task<WebApiResponse<JournalHeaderModel>> EditJournalHeader(JournalHeaderModel model, object key) =>
            await _integrationManager.Put<JournalHeaderModel, JournalHeaderModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeader, model, model.JournalHeaderCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a journal header by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveJournalHeader(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeader, key, addTokenToHeaders: true);

        /// <summary>
        /// Uses Get, not Post, with the header code under the name journalHeaderCode via nameof.
        /// The reply is a JournalHeaderModel built by the service.
        /// </summary>
        public async Task<WebApiResponse<JournalHeaderModel>> ReverseJournalEntry(int journalHeaderCode) =>
                   await _integrationManager.Get<JournalHeaderModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ReverseJournalEntry, new Dictionary<string, object> { { nameof(journalHeaderCode), journalHeaderCode } }, addTokenToHeaders: true);

        /// <summary>
        /// Same call shape as ReverseJournalEntry, differing only in the endpoint,
        /// RepeatJournalEntry.
        /// </summary>
        public async Task<WebApiResponse<JournalHeaderModel>> RepeatJournalEntry(int journalHeaderCode) =>
           await _integrationManager.Get<JournalHeaderModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
        ApiEndPoints.RepeatJournalEntry, new Dictionary<string, object> { { nameof(journalHeaderCode), journalHeaderCode } }, addTokenToHeaders: true);

        /// <summary>
        /// Sends three values: financialBranchCode and journalTypeCode under their nameof names,
        /// and the date under the literal financialYearDate, not CurrentDate. With month 3, day 5,
        /// hour 14 the date part starts 03/05 and the time starts 14. A null date is sent as a null
        /// value.
        /// </summary>
        public async Task<WebApiResponse<string>> GetJournalTypeFinancialBranchSerial(int financialBranchCode, int journalTypeCode, DateTime? CurrentDate) =>
           await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
        ApiEndPoints.GetJournalTypeFinancialBranchSerial, new Dictionary<string, object> { { nameof(financialBranchCode), financialBranchCode }, { nameof(journalTypeCode), journalTypeCode }, { "financialYearDate", CurrentDate?.ToString(_dateTimeFormat) } }, addTokenToHeaders: true);
        /// <summary>
        /// The journal date is sent under financialYearDate, the same key the voucher and
        /// expense-due serial methods use. The serial is returned as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetJournalHeaderSerial(DateTime? journalDate) =>
           await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
        ApiEndPoints.GetJournalHeaderSerial, new Dictionary<string, object> { { "financialYearDate", journalDate?.ToString(_dateTimeFormat) } }, addTokenToHeaders: true);

        /// <summary>
        /// Written with the Models alias declared inside the namespace, which points at
        /// global::Models. Models.ERP.Common therefore resolves from the root namespace, whatever
        /// this namespace nests.
        /// </summary>
        public async Task<WebApiResponse<IList<Models.ERP.Common.FinancialBranchModel>>> GetFinancialBranchFromGenerlLedger() =>
           await _integrationManager.Get<IList<Models.ERP.Common.FinancialBranchModel>>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.GetFinancialBranchFromGenerlLedger, addTokenToHeaders: true);

        #endregion

        #region Financial Transactions
        /// <summary>
        /// Full cash transaction list from the CashTransaction endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CashTransactionModel>>> GetCashTransaction() =>
           await _integrationManager.Get<IList<CashTransactionModel>>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.CashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Paged search; the search model is posted and a PagingResult comes back.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CashTransactionModel>>> SearchCashTransactionsPaged(SearchCashTransactionModel srchCashTransaction) =>
            await _integrationManager.Post<SearchCashTransactionModel, PagingResult<CashTransactionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearchCashTransactionsPaged, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Unpaged search with the same input type as the paged version, on the
        /// SearchCashTransactions endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CashTransactionModel>>> SearchCashTransactions(SearchCashTransactionModel srchCashTransaction) =>
            await _integrationManager.Post<SearchCashTransactionModel, IList<CashTransactionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearchCashTransactions, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Single cash transaction by key.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> GetCashTransaction(object key) =>
            await _integrationManager.Get<CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CashTransaction, key, addTokenToHeaders: true);


        /// <summary>
        /// Posts a new cash transaction to the shared CashTransaction endpoint.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> AddCashTransaction(CashTransactionModel model) =>
            await _integrationManager.Post<CashTransactionModel, CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CashTransaction, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.CashTransactionCode.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> EditCashTransaction(CashTransactionModel model, object key) =>
            await _integrationManager.Put<CashTransactionModel, CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CashTransaction, model, model.CashTransactionCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a cash transaction by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCashTransaction(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CashTransaction, key, addTokenToHeaders: true);

        /// <summary>
        /// Returns the serial as an int, with no date, while the voucher date-based serial methods
        /// return strings.
        /// </summary>
        public async Task<WebApiResponse<int>> GetCashTransactionSerial() =>
            await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                 ApiEndPoints.GetCashTransactionSerial, addTokenToHeaders: true);
        #endregion

        #region JournalHeader
        /// <summary>
        /// Returns a concrete List&lt;CashTransactionTypeModel&gt;. GetCashTransactionType above
        /// returns LookupModel from a different endpoint.
        /// </summary>
        public async Task<WebApiResponse<List<CashTransactionTypeModel>>> GetCashTransactionTypesList() =>
            await _integrationManager.Get<List<CashTransactionTypeModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCashTransactionTypesList, addTokenToHeaders: true);

        /// <summary>
        /// Posts a null body typed as object, so the call carries no selection. Which headers it
        /// acts on is decided by the server, and the result is a single bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> JournalHeaderPostAll() =>
            await _integrationManager.Post<object, bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeaderPostAll, null, addTokenToHeaders: true);

        /// <summary>
        /// Posts a JournalHeaderPostingModel and gets the same type back. The caller names the
        /// headers here, unlike the post-all call.
        /// </summary>
        public async Task<WebApiResponse<JournalHeaderPostingModel>> JournalHeaderPostSelected(JournalHeaderPostingModel model) =>
            await _integrationManager.Post<JournalHeaderPostingModel, JournalHeaderPostingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeaderPostSelected, model, addTokenToHeaders: true);

        /// <summary>
        /// Counterpart of JournalHeaderPostAll, also posting a null body and returning a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> JournalHeaderPostCancelAll() =>
            await _integrationManager.Post<object, bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeaderPostCancelAll, null, addTokenToHeaders: true);

        /// <summary>
        /// Counterpart of JournalHeaderPostSelected, sending and receiving a
        /// JournalHeaderPostingModel.
        /// </summary>
        public async Task<WebApiResponse<JournalHeaderPostingModel>> JournalHeaderPostCancelSelected(JournalHeaderPostingModel model) =>
            await _integrationManager.Post<JournalHeaderPostingModel, JournalHeaderPostingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.JournalHeaderPostCancelSelected, model, addTokenToHeaders: true);
        #endregion

        /// <summary>
        /// The only method in this class, along with its cancel counterpart below, that chooses its
        /// endpoint at run time. Receipts, payments and transfers each have their own posting
        /// endpoint.
        /// </summary>
        public async Task<WebApiResponse<FinancialTransactionPostingModel>> FinancialTransactionPosting(FinancialTransactionPostingModel model)
        {
            // Starts empty, so a type that matches no case still leaves a defined string to pass
            // on.
            string cashTransactionsPosting = string.Empty;
            // CashTransactionTypeCode is cast to CashTransactionTypeEnum, so the numeric code must
            // match an enum member for a case to be chosen. For example, a code equal to
            // CashTransactionTypeEnum.CashPayment selects VoucherPaymentPosting.
            switch ((CashTransactionTypeEnum)model.CashTransactionTypeCode)
            {
                // A receipt code selects the receipt posting endpoint.
                case CashTransactionTypeEnum.CashReceipt:
                    cashTransactionsPosting = ApiEndPoints.VoucherReceiptPosting;
                    break;
                // A payment code selects the payment posting endpoint.
                case CashTransactionTypeEnum.CashPayment:
                    cashTransactionsPosting = ApiEndPoints.VoucherPaymentPosting;
                    break;
                // A transfer code selects the transfer posting endpoint. There is no default
                // branch, so any other code leaves the endpoint as string.Empty.
                case CashTransactionTypeEnum.Transfer:
                    cashTransactionsPosting = ApiEndPoints.VoucherTransferPosting;
                    break;
            }
            // Posts whatever endpoint was chosen, including string.Empty when no case matched. The
            // model is sent unchanged and the reply is typed as the same model.
            return await _integrationManager.Post<FinancialTransactionPostingModel, FinancialTransactionPostingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                cashTransactionsPosting, model, addTokenToHeaders: true);
        }

        /// <summary>
        /// Mirror of FinancialTransactionPosting that uses the unposting endpoints and
        /// CancelFinancialTransactionPostingModel.
        /// </summary>
        public async Task<WebApiResponse<CancelFinancialTransactionPostingModel>> CancelFinancialTransactionPosting(CancelFinancialTransactionPostingModel model)
        {
            // Starts empty for the same reason as in the posting method.
            string cashTransactionsUnposting = string.Empty;
            // The same cast as in the posting method; the code has to match a
            // CashTransactionTypeEnum member for a case to be chosen.
            switch ((CashTransactionTypeEnum)model.CashTransactionTypeCode)
            {
                // A receipt code selects the receipt unposting endpoint.
                case CashTransactionTypeEnum.CashReceipt:
                    cashTransactionsUnposting= ApiEndPoints.VoucherReceiptUnposting;
                    break;
                // A payment code selects the payment unposting endpoint.
                case CashTransactionTypeEnum.CashPayment:
                    cashTransactionsUnposting = ApiEndPoints.VoucherPaymentUnposting;
                    break;
                // A transfer code selects the transfer unposting endpoint. As above there is no
                // default, so other codes leave the endpoint as string.Empty.
                case CashTransactionTypeEnum.Transfer:
                    cashTransactionsUnposting= ApiEndPoints.VoucherTransferUnposting;
                    break;
            }
            // Posts the cancel model to the chosen endpoint and returns the service's reply typed
            // as the same model.
            return await _integrationManager.Post<CancelFinancialTransactionPostingModel, CancelFinancialTransactionPostingModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                cashTransactionsUnposting, model, addTokenToHeaders: true);
        }
        #region FinancialYear

        /// <summary>
        /// The paged read returns FinancialYearGridModel rows, a different type from the
        /// FinancialYearModel used by the list, add and edit methods.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<FinancialYearGridModel>>> GetFinancialYear_Read(QuickSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<FinancialYearGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetFinancialYearPaged, search, addTokenToHeaders: true);
        /// <summary>
        /// Full FinancialYearModel list from the FinancialYear endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<FinancialYearModel>>> GetFinancialYear() =>
            await _integrationManager.Get<IList<FinancialYearModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.FinancialYear, addTokenToHeaders: true);

        /// <summary>
        /// By key, the reply is a FinancialYearGetModel, not a FinancialYearModel, so callers get a
        /// different shape from the one they save with.
        /// </summary>
        public async Task<WebApiResponse<FinancialYearGetModel>> GetFinancialYear(object key) =>
            await _integrationManager.Get<FinancialYearGetModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.FinancialYear, key, addTokenToHeaders: true);

        /// <summary>
        /// Despite the Save in its name this is a parameterless Get. It returns a
        /// FinancialYearGetModel from SaveGetFinancialYears.
        /// </summary>
        public async Task<WebApiResponse<FinancialYearGetModel>> SaveGetFinancialYear() =>
            await _integrationManager.Get<FinancialYearGetModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SaveGetFinancialYears, addTokenToHeaders: true);

        /// <summary>
        /// Posts a FinancialYearModel to the FinancialYear endpoint.
        /// </summary>
        public async Task<WebApiResponse<FinancialYearModel>> AddFinancialYear(FinancialYearModel model) =>
            await _integrationManager.Post<FinancialYearModel, FinancialYearModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.FinancialYear, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.FinancialYearCode.
        /// </summary>
        public async Task<WebApiResponse<FinancialYearModel>> EditFinancialYear(FinancialYearModel model, object key) =>
            await _integrationManager.Put<FinancialYearModel, FinancialYearModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.FinancialYear, model, model.FinancialYearCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a financial year by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveFinancialYear(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.FinancialYear, key, addTokenToHeaders: true);

        /// <summary>
        /// A list from GetFinancialYearList, separate from the FinancialYear endpoint's full read.
        /// </summary>
        public async Task<WebApiResponse<IList<FinancialYearModel>>> GetFinancialYearList() =>
            await _integrationManager.Get<IList<FinancialYearModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetFinancialYearList, addTokenToHeaders: true);

        /// <summary>
        /// The key comes from nameof(CurrentDate), so the server receives CurrentDate with a
        /// capital C, unlike the financialYearDate key used by the serial methods. A null date is
        /// sent as a null value.
        /// </summary>
        public async Task<WebApiResponse<FinancialYearModel>> getFinancialYearByDate(DateTime? CurrentDate) =>
           await _integrationManager.Get<FinancialYearModel>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.GetFinancialYearByDate, new Dictionary<string, object> { { nameof(CurrentDate), CurrentDate?.ToString(_dateTimeFormat) } },
               addTokenToHeaders: true);

        /// <summary>
        /// Sends financialYearCode under its nameof name; the int parameter means a value is always
        /// present.
        /// </summary>
        public async Task<WebApiResponse<IList<FinancialYearsSuspendPeriodWithAddedNameModel>>> GetFinancialYearsSuspendPeriodList(int financialYearCode) =>
            await _integrationManager.Get<IList<FinancialYearsSuspendPeriodWithAddedNameModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetFinancialYearsSuspendPeriod, new Dictionary<string, object> { { nameof(financialYearCode), financialYearCode } }, 
                addTokenToHeaders: true);

        #endregion

        #region AccountsChartLevel

        /// <summary>
        /// Paged read of chart-of-accounts levels on GetChartofAccountsLevelPaged.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<AccountsChartLevelModel>>> GetChartofAccountsLevel_Read(QuickSearchModel search) =>
              await _integrationManager.Post<QuickSearchModel, PagingResult<AccountsChartLevelModel>>(
                  CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                  ApiEndPoints.GetChartofAccountsLevelPaged, search, addTokenToHeaders: true);
        /// <summary>
        /// Full level list from the AccountsChartLevel endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<AccountsChartLevelModel>>> GetChartofAccountsLevel() =>
            await _integrationManager.Get<IList<AccountsChartLevelModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChartLevel, addTokenToHeaders: true);

        /// <summary>
        /// Single level by key from the AccountsChartLevel endpoint.
        /// </summary>
        public async Task<WebApiResponse<AccountsChartLevelModel>> GetChartofAccountsLevel(object key) =>
            await _integrationManager.Get<AccountsChartLevelModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChartLevel, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts a new level to the AccountsChartLevel endpoint.
        /// </summary>
        public async Task<WebApiResponse<AccountsChartLevelModel>> AddChartofAccountsLevel(AccountsChartLevelModel model) =>
            await _integrationManager.Post<AccountsChartLevelModel, AccountsChartLevelModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChartLevel, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.AccountsChartLevelCode.
        /// </summary>
        public async Task<WebApiResponse<AccountsChartLevelModel>> EditChartofAccountsLevel(AccountsChartLevelModel model, object key) =>
            await _integrationManager.Put<AccountsChartLevelModel, AccountsChartLevelModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChartLevel, model, model.AccountsChartLevelCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a level by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveChartofAccountsLevel(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.AccountsChartLevel, key, addTokenToHeaders: true);

        /// <summary>
        /// Level list from GetAccountsChartLevelList.
        /// </summary>
        public async Task<WebApiResponse<IList<AccountsChartLevelModel>>> GetChartofAccountsLevelList() =>
            await _integrationManager.Get<IList<AccountsChartLevelModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetAccountsChartLevelList, addTokenToHeaders: true);

        /// <summary>
        /// Like SaveGetFinancialYear, a parameterless Get despite its name, returning a single
        /// AccountsChartLevelModel.
        /// </summary>
        public async Task<WebApiResponse<AccountsChartLevelModel>> SaveGetChartofAccountsLevel() =>
            await _integrationManager.Get<AccountsChartLevelModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SaveGetAccountsChartLevel, addTokenToHeaders: true);
        #endregion

        #region expense
        /// <summary>
        /// The paged read returns ExpenseGridModel rows, while the other expense reads return
        /// ExpenseModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ExpenseGridModel>>> GetExpense_Read(QuickSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<ExpenseGridModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetExpensePaged, search, addTokenToHeaders: true);

        /// <summary>
        /// Full expense list from the Expense endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<ExpenseModel>>> GetExpense() =>
            await _integrationManager.Get<IList<ExpenseModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Expense, addTokenToHeaders: true);

        /// <summary>
        /// Single expense by key.
        /// </summary>
        public async Task<WebApiResponse<ExpenseModel>> GetExpense(object key) =>
            await _integrationManager.Get<ExpenseModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Expense, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts a new expense.
        /// </summary>
        public async Task<WebApiResponse<ExpenseModel>> AddExpense(ExpenseModel model) =>
            await _integrationManager.Post<ExpenseModel, ExpenseModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Expense, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.ExpenseCode.
        /// </summary>
        public async Task<WebApiResponse<ExpenseModel>> EditExpense(ExpenseModel model, object key) =>
            await _integrationManager.Put<ExpenseModel, ExpenseModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Expense, model, model.ExpenseCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes an expense by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveExpense(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Expense, key, addTokenToHeaders: true);

        /// <summary>
        /// Expense list from GetExpenseList.
        /// </summary>
        public async Task<WebApiResponse<IList<ExpenseModel>>> GetExpenseList() =>
            await _integrationManager.Get<IList<ExpenseModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetExpenseList, addTokenToHeaders: true);

        /// <summary>
        /// The category code is sent under the key parentId, to the endpoint
        /// ApiEndPoints.GetByParentId. The parameter name and the sent key differ, so renaming
        /// either one does not affect the other. A null code is sent as a null value.
        /// </summary>
        public async Task<WebApiResponse<IList<ExpenseModel>>> GetExpenseByCategoryCode(int? categoryCode) =>
            await _integrationManager.Get<IList<ExpenseModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetByParentId, new Dictionary<string, object> { { "parentId", categoryCode } }, addTokenToHeaders: true);

        /// <summary>
        /// The nullable code is sent under the literal expenseCode. The reply is a single
        /// AccountsChartModel, not an expense.
        /// </summary>
        public async Task<WebApiResponse<AccountsChartModel>> GetAccountsByExpenseCode(int? expenseCode) =>
          await _integrationManager.Get<AccountsChartModel>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.GetAccountsByExpenseCode, new Dictionary<string, object> { { "expenseCode", expenseCode } }, addTokenToHeaders: true);

        #endregion
        #region ExpensesCategory
        /// <summary>
        /// Paged expense-category read on GetExpensesCategoryPaged.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ExpensesCategoryModel>>> GetExpensesCategory_Read(QuickSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<ExpensesCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetExpensesCategoryPaged, search, addTokenToHeaders: true);

        /// <summary>
        /// Full category list from the ExpensesCategory endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<ExpensesCategoryModel>>> GetExpensesCategory() =>
            await _integrationManager.Get<IList<ExpensesCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpensesCategory, addTokenToHeaders: true);

        /// <summary>
        /// Single category by key.
        /// </summary>
        public async Task<WebApiResponse<ExpensesCategoryModel>> GetExpensesCategory(object key) =>
            await _integrationManager.Get<ExpensesCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpensesCategory, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts a new category.
        /// </summary>
        public async Task<WebApiResponse<ExpensesCategoryModel>> AddExpensesCategory(ExpensesCategoryModel model) =>
            await _integrationManager.Post<ExpensesCategoryModel, ExpensesCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpensesCategory, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.ExpensesCategoryCode.
        /// </summary>
        public async Task<WebApiResponse<ExpensesCategoryModel>> EditExpensesCategory(ExpensesCategoryModel model, object key) =>
            await _integrationManager.Put<ExpensesCategoryModel, ExpensesCategoryModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpensesCategory, model, model.ExpensesCategoryCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a category by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveExpensesCategory(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpensesCategory, key, addTokenToHeaders: true);

        /// <summary>
        /// Category list from GetExpensesCategoryList.
        /// </summary>
        public async Task<WebApiResponse<IList<ExpensesCategoryModel>>> GetExpensesCategoryList() =>
            await _integrationManager.Get<IList<ExpensesCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetExpensesCategoryList, addTokenToHeaders: true);

        /// <summary>
        /// Sends the nullable code under expensesCategoryCode via nameof and returns only a bool.
        /// Callers act on the flag; no category data comes back.
        /// </summary>
        public async Task<WebApiResponse<bool>> CheckIfThereIsOtherDefaultItem(int? expensesCategoryCode) =>
            await _integrationManager.Get<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CheckIfThereIsOtherDefaultItem, new Dictionary<string, object> { { nameof(expensesCategoryCode), expensesCategoryCode } }, addTokenToHeaders: true);

        #endregion

        #region CostCenterChartLevel

        /// <summary>
        /// Paged cost-center level read on GetCostCenterChartLevelPaged.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CostCenterChartLevelModel>>> GetCostCenterChartLevel_Read(QuickSearchModel search) =>
              await _integrationManager.Post<QuickSearchModel, PagingResult<CostCenterChartLevelModel>>(
                  CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                  ApiEndPoints.GetCostCenterChartLevelPaged, search, addTokenToHeaders: true);
        /// <summary>
        /// Full cost-center level list.
        /// </summary>
        public async Task<WebApiResponse<IList<CostCenterChartLevelModel>>> GetCostCenterChartLevel() =>
            await _integrationManager.Get<IList<CostCenterChartLevelModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChartLevel, addTokenToHeaders: true);

        /// <summary>
        /// Single cost-center level by key.
        /// </summary>
        public async Task<WebApiResponse<CostCenterChartLevelModel>> GetCostCenterChartLevel(object key) =>
            await _integrationManager.Get<CostCenterChartLevelModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChartLevel, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts a new cost-center level.
        /// </summary>
        public async Task<WebApiResponse<CostCenterChartLevelModel>> AddCostCenterChartLevel(CostCenterChartLevelModel model) =>
            await _integrationManager.Post<CostCenterChartLevelModel, CostCenterChartLevelModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChartLevel, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.CostCenterChartLevelCode.
        /// </summary>
        public async Task<WebApiResponse<CostCenterChartLevelModel>> EditCostCenterChartLevel(CostCenterChartLevelModel model, object key) =>
            await _integrationManager.Put<CostCenterChartLevelModel, CostCenterChartLevelModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChartLevel, model, model.CostCenterChartLevelCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a cost-center level by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCostCenterChartLevel(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CostCenterChartLevel, key, addTokenToHeaders: true);

        /// <summary>
        /// Cost-center level list from GetCostCenterChartLevelList.
        /// </summary>
        public async Task<WebApiResponse<IList<CostCenterChartLevelModel>>> GetCostCenterChartLevelList() =>
            await _integrationManager.Get<IList<CostCenterChartLevelModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCostCenterChartLevelList, addTokenToHeaders: true);

        /// <summary>
        /// Parameterless Get despite its name, mirroring SaveGetChartofAccountsLevel for
        /// cost-center levels.
        /// </summary>
        public async Task<WebApiResponse<CostCenterChartLevelModel>> SaveGetCostCenterChartLevel() =>
            await _integrationManager.Get<CostCenterChartLevelModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SaveGetCostCenterChartLevel, addTokenToHeaders: true);


        #endregion

        #region Supplier

        /// <summary>
        /// Full supplier list from the Supplier endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierModel>>> GetSupplier() =>
            await _integrationManager.Get<IList<SupplierModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Supplier, addTokenToHeaders: true);

        /// <summary>
        /// Single supplier by key.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> GetSupplier(object key) =>
            await _integrationManager.Get<SupplierModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Supplier, key, addTokenToHeaders: true);

        /// <summary>
        /// Paged supplier search that takes a SupplierSearch rather than a QuickSearchModel. The
        /// customer paged search below reuses the same input type.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SupplierModel>>> GetSupplierPaged(SupplierSearch searchModel) =>
                   await _integrationManager.Post<SupplierSearch, PagingResult<SupplierModel>>(
                       CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                       ApiEndPoints.GetSupplierPaged, searchModel, addTokenToHeaders: true);

        /// <summary>
        /// Posts a new SupplierModel to the Supplier endpoint.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> AddSupplier(SupplierModel model) =>
            await _integrationManager.Post<SupplierModel, SupplierModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Supplier, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.SupplierCode.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> EditSupplier(SupplierModel model, object key) =>
            await _integrationManager.Put<SupplierModel, SupplierModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Supplier, model, model.SupplierCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a supplier by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveSupplier(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Supplier, key, addTokenToHeaders: true);

        /// <summary>
        /// Next supplier serial, returned as a string with no parameters.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextSupplierSerialNo() =>
             await _integrationManager.Get<string>(
                 CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                 ApiEndPoints.GetNextSupplierSerialNo, addTokenToHeaders: true);


        /// <summary>
        /// Supplier list from GetSuppliersList.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierModel>>> GetSuppliersList() =>
            await _integrationManager.Get<IList<SupplierModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetSuppliersList, addTokenToHeaders: true);

        #endregion

        #region Supplier Group
        /// <summary>
        /// Paged supplier-group read; its endpoint constant keeps the _Read suffix of the method
        /// name.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SupplierGroupModel>>> GetSupplierGroup_Read(QuickSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<SupplierGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetSupplierGroup_Read, search, addTokenToHeaders: true);

        /// <summary>
        /// Full supplier-group list.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierGroupModel>>> GetSupplierGroup() =>
            await _integrationManager.Get<IList<SupplierGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SupplierGroup, addTokenToHeaders: true);

        /// <summary>
        /// Single supplier group by key.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> GetSupplierGroup(object key) =>
            await _integrationManager.Get<SupplierGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SupplierGroup, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts a new supplier group.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> AddSupplierGroup(SupplierGroupModel model) =>
            await _integrationManager.Post<SupplierGroupModel, SupplierGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SupplierGroup, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.SupplierGroupCode.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> EditSupplierGroup(SupplierGroupModel model, object key) =>
            await _integrationManager.Put<SupplierGroupModel, SupplierGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SupplierGroup, model, model.SupplierGroupCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a supplier group by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveSupplierGroup(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SupplierGroup, key, addTokenToHeaders: true);

        /// <summary>
        /// Supplier-group list from GetSupplierGroups.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierGroupModel>>> GetSupplierGroups() =>
            await _integrationManager.Get<IList<SupplierGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetSupplierGroups, addTokenToHeaders: true);

        #endregion

        #region Customer

        /// <summary>
        /// Customers use SupplierModel as their type; only the endpoint constant, Customer,
        /// separates them from suppliers. Swapping the endpoint would silently read suppliers
        /// instead.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierModel>>> GetCustomer() =>
          await _integrationManager.Get<IList<SupplierModel>>(
              CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
              ApiEndPoints.Customer, addTokenToHeaders: true);

        /// <summary>
        /// Single customer by key, returned as SupplierModel.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> GetCustomer(object key) =>
            await _integrationManager.Get<SupplierModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Customer, key, addTokenToHeaders: true);

        /// <summary>
        /// Paged customer search with the same SupplierSearch input as suppliers, on
        /// GetCustomerPaged.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SupplierModel>>> GetCustomerPaged(SupplierSearch searchModel) =>
                   await _integrationManager.Post<SupplierSearch, PagingResult<SupplierModel>>(
                       CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                       ApiEndPoints.GetCustomerPaged, searchModel, addTokenToHeaders: true);

        /// <summary>
        /// Posts a SupplierModel to the Customer endpoint.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> AddCustomer(SupplierModel model) =>
            await _integrationManager.Post<SupplierModel, SupplierModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Customer, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.SupplierCode, the same property suppliers use.
        /// </summary>
        public async Task<WebApiResponse<SupplierModel>> EditCustomer(SupplierModel model, object key) =>
            await _integrationManager.Put<SupplierModel, SupplierModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Customer, model, model.SupplierCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a customer by the caller's key on the Customer endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCustomer(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.Customer, key, addTokenToHeaders: true);

        /// <summary>
        /// Next customer serial as a string, from its own endpoint.
        /// </summary>
        public async Task<WebApiResponse<string>> GetNextCustomerSerialNo() =>
            await _integrationManager.Get<string>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetNextCustomerSerialNo, addTokenToHeaders: true);


        /// <summary>
        /// Customer list from GetCustomersList, typed as SupplierModel.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierModel>>> GetCustomersList() =>
            await _integrationManager.Get<IList<SupplierModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCustomersList, addTokenToHeaders: true);

        #endregion

        #region Customer Group
        /// <summary>
        /// Customer groups reuse SupplierGroupModel; only the CustomerGroup-side endpoints separate
        /// them from supplier groups.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<SupplierGroupModel>>> GetCustomerGroup_Read(QuickSearchModel search) =>
            await _integrationManager.Post<QuickSearchModel, PagingResult<SupplierGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCustomerGroup_Read, search, addTokenToHeaders: true);

        /// <summary>
        /// Full customer-group list.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierGroupModel>>> GetCustomerGroup() =>
            await _integrationManager.Get<IList<SupplierGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CustomerGroup, addTokenToHeaders: true);

        /// <summary>
        /// Single customer group by key.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> GetCustomerGroup(object key) =>
            await _integrationManager.Get<SupplierGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CustomerGroup, key, addTokenToHeaders: true);

        /// <summary>
        /// Posts a SupplierGroupModel to the CustomerGroup endpoint.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> AddCustomerGroup(SupplierGroupModel model) =>
            await _integrationManager.Post<SupplierGroupModel, SupplierGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CustomerGroup, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.SupplierGroupCode.
        /// </summary>
        public async Task<WebApiResponse<SupplierGroupModel>> EditCustomerGroup(SupplierGroupModel model, object key) =>
            await _integrationManager.Put<SupplierGroupModel, SupplierGroupModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CustomerGroup, model, model.SupplierGroupCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a customer group by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCustomerGroup(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.CustomerGroup, key, addTokenToHeaders: true);

        /// <summary>
        /// Customer-group list from GetCustomerGroups.
        /// </summary>
        public async Task<WebApiResponse<IList<SupplierGroupModel>>> GetCustomerGroups() =>
            await _integrationManager.Get<IList<SupplierGroupModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCustomerGroups, addTokenToHeaders: true);

        #endregion

        #region VoucherReceipt
        /// <summary>
        /// Receipts are CashTransactionModel records read from the VoucherReceipt endpoint rather
        /// than CashTransaction.
        /// </summary>
        public async Task<WebApiResponse<IList<CashTransactionModel>>> GetVoucherReceipt() =>
           await _integrationManager.Get<IList<CashTransactionModel>>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.VoucherReceipt, addTokenToHeaders: true);

        /// <summary>
        /// Paged receipt search, posting a SearchCashTransactionModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CashTransactionModel>>> SearchVoucherReceiptPaged(SearchCashTransactionModel srchCashTransaction) =>
            await _integrationManager.Post<SearchCashTransactionModel, PagingResult<CashTransactionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearchVoucherReceiptsPaged, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Unpaged receipt search on the SearcVoucherReceipts endpoint, with the same input type as
        /// the paged version.
        /// </summary>
        public async Task<WebApiResponse<IList<CashTransactionModel>>> SearcVoucherReceipts(SearchCashTransactionModel srchCashTransaction) =>
            await _integrationManager.Post<SearchCashTransactionModel, IList<CashTransactionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearcVoucherReceipts, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Single receipt by key.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> GetVoucherReceipt(object key) =>
            await _integrationManager.Get<CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherReceipt, key, addTokenToHeaders: true);


        /// <summary>
        /// Posts a CashTransactionModel to the VoucherReceipt endpoint.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> AddVoucherReceipt(CashTransactionModel model) =>
            await _integrationManager.Post<CashTransactionModel, CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherReceipt, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.CashTransactionCode.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> EditVoucherReceipt(CashTransactionModel model, object key) =>
            await _integrationManager.Put<CashTransactionModel, CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherReceipt, model, model.CashTransactionCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a receipt by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveVoucherReceipt(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherReceipt, key, addTokenToHeaders: true);

        /// <summary>
        /// The date is sent under financialYearDate, formatted with _dateTimeFormat. A null date is
        /// sent as a null value, and the serial is returned as a string.
        /// </summary>
        public async Task<WebApiResponse<string>> GetVoucherReceiptSerial(DateTime? voucherReceiptDate) =>
            await _integrationManager.Get<string>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetVoucherReceiptSerial, new Dictionary<string, object> { { "financialYearDate", voucherReceiptDate?.ToString(_dateTimeFormat) } },
                addTokenToHeaders: true);
        #endregion

        #region VoucherPayment
        /// <summary>
        /// Payments are CashTransactionModel records on the VoucherPayment endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CashTransactionModel>>> GetVoucherPayment() =>
           await _integrationManager.Get<IList<CashTransactionModel>>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.VoucherPayment, addTokenToHeaders: true);

        /// <summary>
        /// Paged payment search.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CashTransactionModel>>> SearchVoucherPaymentPaged(SearchCashTransactionModel srchCashTransaction) =>
            await _integrationManager.Post<SearchCashTransactionModel, PagingResult<CashTransactionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearchVoucherPaymentsPaged, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Unpaged payment search on the SearcVoucherPayments endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CashTransactionModel>>> SearcVoucherPayments(SearchCashTransactionModel srchCashTransaction) =>
            await _integrationManager.Post<SearchCashTransactionModel, IList<CashTransactionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearcVoucherPayments, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Single payment by key.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> GetVoucherPayment(object key) =>
            await _integrationManager.Get<CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherPayment, key, addTokenToHeaders: true);


        /// <summary>
        /// Posts a CashTransactionModel to the VoucherPayment endpoint.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> AddVoucherPayment(CashTransactionModel model) =>
            await _integrationManager.Post<CashTransactionModel, CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherPayment, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.CashTransactionCode.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> EditVoucherPayment(CashTransactionModel model, object key) =>
            await _integrationManager.Put<CashTransactionModel, CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherPayment, model, model.CashTransactionCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a payment by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveVoucherPayment(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherPayment, key, addTokenToHeaders: true);

        /// <summary>
        /// Parameterless overload returning an int. It calls the same endpoint as the date overload
        /// below, which returns a string instead.
        /// </summary>
        public async Task<WebApiResponse<int>> GetVoucherPaymentSerial() =>
            await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                 ApiEndPoints.GetVoucherPaymentSerial, addTokenToHeaders: true);
        /// <summary>
        /// Date-based serial overload. The request goes to ApiEndPoints.GetVoucherPaymentSerial,
        /// sending the date under "financialYearDate".
        /// </summary>
        public async Task<WebApiResponse<string>> GetVoucherPaymentSerial(DateTime? voucherReceiptDate) =>
           await _integrationManager.Get<string>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.GetVoucherPaymentSerial, new Dictionary<string, object> { { "financialYearDate", voucherReceiptDate?.ToString(_dateTimeFormat) } },
               addTokenToHeaders: true);
        #endregion

        #region ExpenseDue
        /// <summary>
        /// Full expense-due list from the ExpenseDue endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<ExpenseDueModel>>> GetExpenseDue() =>
            await _integrationManager.Get<IList<ExpenseDueModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpenseDue, addTokenToHeaders: true);
        /// <summary>
        /// Expense-due list from GetExpenseDueList.
        /// </summary>
        public async Task<WebApiResponse<IList<ExpenseDueModel>>> GetExpenseDueList() =>
            await _integrationManager.Get<IList<ExpenseDueModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetExpenseDueList, addTokenToHeaders: true);
        /// <summary>
        /// A third expense-due list from GetExpenseDueListAll. The three list reads differ only in
        /// their endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<ExpenseDueModel>>> GetExpenseDueListAll() =>
            await _integrationManager.Get<IList<ExpenseDueModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetExpenseDueListAll, addTokenToHeaders: true);
        /// <summary>
        /// Posts a SearchExpenseDueModel for a paged result, even though the parameter is named
        /// srchCashTransaction.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<ExpenseDueModel>>> SearchExpenseDuesPaged(SearchExpenseDueModel srchCashTransaction) =>
            await _integrationManager.Post<SearchExpenseDueModel, PagingResult<ExpenseDueModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearchExpenseDuesPaged, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Single expense due by key.
        /// </summary>
        public async Task<WebApiResponse<ExpenseDueModel>> GetExpenseDue(object key) =>
            await _integrationManager.Get<ExpenseDueModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpenseDue, key, addTokenToHeaders: true);


        /// <summary>
        /// Posts a new expense due.
        /// </summary>
        public async Task<WebApiResponse<ExpenseDueModel>> AddExpenseDue(ExpenseDueModel model) =>
            await _integrationManager.Post<ExpenseDueModel, ExpenseDueModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpenseDue, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.ExpenseDueCode.
        /// </summary>
        public async Task<WebApiResponse<ExpenseDueModel>> EditExpenseDue(ExpenseDueModel model, object key) =>
            await _integrationManager.Put<ExpenseDueModel, ExpenseDueModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpenseDue, model, model.ExpenseDueCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes an expense due by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveExpenseDue(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.ExpenseDue, key, addTokenToHeaders: true);

        /// <summary>
        /// ExpenseDueDate is sent under financialYearDate, like the voucher serials; a null date is
        /// sent as a null value.
        /// </summary>
        public async Task<WebApiResponse<string>> GetExpenseDueSerial(DateTime? ExpenseDueDate) =>
            await _integrationManager.Get<string>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetExpenseDueSerial, new Dictionary<string, object> { { "financialYearDate", ExpenseDueDate?.ToString(_dateTimeFormat) } },
                addTokenToHeaders: true);
        #endregion

        #region VoucherTransfer
        /// <summary>
        /// Transfers are CashTransactionModel records on the VoucherTransfer endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CashTransactionModel>>> GetVoucherTransfer() =>
           await _integrationManager.Get<IList<CashTransactionModel>>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.VoucherTransfer, addTokenToHeaders: true);

        /// <summary>
        /// Paged transfer search.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CashTransactionModel>>> SearchVoucherTransferPaged(SearchCashTransactionModel srchCashTransaction) =>
            await _integrationManager.Post<SearchCashTransactionModel, PagingResult<CashTransactionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearchVoucherTransfersPaged, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Unpaged transfer search on the SearcVoucherTransfers endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CashTransactionModel>>> SearcVoucherTransfers(SearchCashTransactionModel srchCashTransaction) =>
            await _integrationManager.Post<SearchCashTransactionModel, IList<CashTransactionModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearcVoucherTransfers, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Single transfer by key.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> GetVoucherTransfer(object key) =>
            await _integrationManager.Get<CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherTransfer, key, addTokenToHeaders: true);


        /// <summary>
        /// Posts a CashTransactionModel to the VoucherTransfer endpoint.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> AddVoucherTransfer(CashTransactionModel model) =>
            await _integrationManager.Post<CashTransactionModel, CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherTransfer, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.CashTransactionCode.
        /// </summary>
        public async Task<WebApiResponse<CashTransactionModel>> EditVoucherTransfer(CashTransactionModel model, object key) =>
            await _integrationManager.Put<CashTransactionModel, CashTransactionModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherTransfer, model, model.CashTransactionCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes a transfer by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveVoucherTransfer(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.VoucherTransfer, key, addTokenToHeaders: true);

        /// <summary>
        /// Parameterless int overload on the same endpoint as the date overload below.
        /// </summary>
        public async Task<WebApiResponse<int>> GetVoucherTransferSerial() =>
            await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                 ApiEndPoints.GetVoucherTransferSerial, addTokenToHeaders: true);
        /// <summary>
        /// The date overload returns a string. Its parameter keeps the name voucherReceiptDate, but
        /// the value goes out under financialYearDate; a null date is sent as a null value.
        /// </summary>
        public async Task<WebApiResponse<string>> GetVoucherTransferSerial(DateTime? voucherReceiptDate) =>
           await _integrationManager.Get<string>(
               CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
               ApiEndPoints.GetVoucherTransferSerial, new Dictionary<string, object> { { "financialYearDate", voucherReceiptDate?.ToString(_dateTimeFormat) } },
               addTokenToHeaders: true);

        #endregion

        #region OpeningBalances
        /// <summary>
        /// Paged opening-balance search, posting a SearchOpeningBalanceModel.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<OpeningBalanceModel>>> SearchOpeningBalancesPaged(SearchOpeningBalanceModel srchCashTransaction) =>
            await _integrationManager.Post<SearchOpeningBalanceModel, PagingResult<OpeningBalanceModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.SearchOpeningBalancesPaged, srchCashTransaction, addTokenToHeaders: true);

        /// <summary>
        /// Single opening balance by key. This region has no unfiltered list read.
        /// </summary>
        public async Task<WebApiResponse<OpeningBalanceModel>> GetOpeningBalance(object key) =>
            await _integrationManager.Get<OpeningBalanceModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.OpeningBalance, key, addTokenToHeaders: true);


        /// <summary>
        /// Posts a new opening balance.
        /// </summary>
        public async Task<WebApiResponse<OpeningBalanceModel>> AddOpeningBalance(OpeningBalanceModel model) =>
            await _integrationManager.Post<OpeningBalanceModel, OpeningBalanceModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.OpeningBalance, model, addTokenToHeaders: true);

        /// <summary>
        /// The route key sent is model.OpeningBalanceCode.
        /// </summary>
        public async Task<WebApiResponse<OpeningBalanceModel>> EditOpeningBalance(OpeningBalanceModel model, object key) =>
            await _integrationManager.Put<OpeningBalanceModel, OpeningBalanceModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.OpeningBalance, model, model.OpeningBalanceCode, addTokenToHeaders: true);

        /// <summary>
        /// Deletes an opening balance by the caller's key.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveOpeningBalance(object key) =>
            await _integrationManager.Delete<bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.OpeningBalance, key, addTokenToHeaders: true);
        /// <summary>
        /// Posts a null body typed as object, so no selection is sent, and the result is a single
        /// bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> OpeningBalancesPosting() =>
            await _integrationManager.Post<object, bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.OpeningBalancesPosting, null, addTokenToHeaders: true);

        /// <summary>
        /// Counterpart of OpeningBalancesPosting, also with a null body and a bool result.
        /// </summary>
        public async Task<WebApiResponse<bool>> OpeningBalancesUnposting() =>
            await _integrationManager.Post<object, bool>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.OpeningBalancesUnposting, null, addTokenToHeaders: true);

        /// <summary>
        /// Sends accountsChartCode under its nameof name and returns a concrete
        /// List&lt;LookupModel&gt;. It is a separate endpoint from GetCategoriesByAccountChartCode,
        /// which takes a similar code.
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetCategoryDataByAccountsChartCode(int accountsChartCode) =>
            await _integrationManager.Get<List<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP),
                ApiEndPoints.GetCategoryDataByAccountsChartCode, new Dictionary<string, object> { { nameof(accountsChartCode), accountsChartCode } }, addTokenToHeaders: true);
        /// <summary>
        /// A parameterless Get that returns only a bool.
        /// </summary>
        public async Task<WebApiResponse<bool>> GetIsOpeningBalancesHasJournalEntries() =>
            await _integrationManager.Get<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetIsOpeningBalancesHasJournalEntries, addTokenToHeaders: true);

        #endregion
    }
}
