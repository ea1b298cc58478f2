/*
 * Forwards the payroll screens' requests for basic reference data to the ERP web API through a
 * single injected integration manager. The data covers bank account types, bonus types, bonus
 * gifts, installment types, marital statuses, payroll groups, currencies, pensions, tax sheets and
 * banks. Each of these groups repeats the same set of calls: list all, paged search, get one by
 * key, add, edit, remove and fetch the next serial code. A few extra lookups follow for tax sheet
 * templates, export file types and bases. Every method awaits exactly one GET, POST, PUT or DELETE
 * and returns the manager's WebApiResponse unchanged, so the class holds no per-request state of
 * its own.
 */
using ERPWeb.Areas.Payroll.IServices;
using Models.Base;
using Models.Payroll;
using Models.Payroll.BasicData;
using Models.SSTWebClients;
using SSTArchitectureBase.Paging;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ERPWeb.Helper;

namespace ERPWeb.Areas.Payroll.Services
{
    /// <summary>
    /// Adds no logic of its own to any call, such as validation, mapping or caching. Whatever the
    /// integration manager puts in the WebApiResponse, including its status and payload, reaches
    /// the caller as is. Any rule about what counts as success therefore has to be applied by the
    /// caller or by the API.
    /// </summary>
    public class ApiPayrollService : IApiPayrollService
    {
        /// <summary>
        /// Is the only field and is shared by every method. The base address is never stored here;
        /// it is looked up again on each call. Because of that, one instance can serve different
        /// users in turn without holding on to anyone's address.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;

        /// <summary>
        /// The manager arrives through the constructor, so this class is meant to be built by
        /// dependency injection. The argument is stored without a null check; a null manager only
        /// shows up when the first method is called.
        /// </summary>
        public ApiPayrollService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }

        #region BankAccountType Services

        /// <summary>
        /// Each call resolves the base address from CommonHelper.CurrentUser at call time, under
        /// the ClientApi.ERP key. The request therefore goes to the API of whichever user is
        /// current when the method runs, and it needs a current user with a client before it is
        /// called. The same rule holds for every method below.
        /// </summary>
        public async Task<WebApiResponse<IList<BankAccountTypeModel>>> GetBankAccountTypeList()
        {
            // Sends a GET with no key to the list endpoint and expects every bank account type
            // back in one IList, with no paging. Because the method is async, an exception from
            // resolving the current user or address does not throw here. It is captured in the
            // returned task and raised when the caller awaits it.
            return await _integrationManager.Get<IList<BankAccountTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBankAccountTypeList);
        }

        /// <summary>
        /// Paged search is sent as a POST with the QuickSearchModel as the body, not as a GET with
        /// query values. The response is a PagingResult, which carries the page of rows the API
        /// picked for that search. Filtering, sorting and page size are all decided by the API from
        /// the search model; this method does not touch them.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<BankAccountTypeModel>>> BankAccountType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<BankAccountTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBankAccountTypeSearch, search);
        }

        public async Task<WebApiResponse<BankAccountTypeModel>> GetBankAccountType(object key)
        {
            // The key is passed as object, so its type and format are whatever the API expects for
            // this endpoint. It goes to the manager together with the same endpoint that add, edit
            // and remove use.
            return await _integrationManager.Get<BankAccountTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BankAccountType, key);
        }

        public async Task<WebApiResponse<BankAccountTypeModel>> AddBankAccountType(BankAccountTypeModel model)
        {
            // Posts the new model to the single-item endpoint and returns the model the API sends
            // back. Callers should read generated values, such as an assigned code, from that
            // response rather than from the object they passed in.
            return await _integrationManager.Post<BankAccountTypeModel, BankAccountTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BankAccountType, model);
        }

        public async Task<WebApiResponse<BankAccountTypeModel>> EditBankAccountType(BankAccountTypeModel model, object key)
        {
            // The key sent with the PUT is model.BankAccountTypeCode, taken from the model itself.
            // To change a record, the model must already carry the code of the record being
            // edited. For example, a model holding code 3 updates record 3.
            return await _integrationManager.Put<BankAccountTypeModel, BankAccountTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BankAccountType, model, model.BankAccountTypeCode);
        }

        public async Task<WebApiResponse<bool>> RemoveBankAccountType(object key)
        {
            // Sends a DELETE for the key to the same endpoint as get, add and edit. The outcome
            // comes back as a WebApiResponse<bool>, so callers read the bool payload and not just
            // the absence of an exception.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BankAccountType, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialBankAccountType()
        {
            // Asks the API for the next serial code as a string, typically to prefill a new
            // record. Nothing is reserved on this side, so two callers that fetch before either
            // adds may receive the same value.
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialBankAccountType);
        }

        #endregion

        #region BonusType Services

        /// <summary>
        /// Bonus types follow the same seven calls as bank account types, only with their own
        /// models and endpoints.
        /// </summary>
        public async Task<WebApiResponse<IList<BonusTypeModel>>> GetBonusTypeList()
        {
            return await _integrationManager.Get<IList<BonusTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBonusTypeList);
        }

        public async Task<WebApiResponse<PagingResult<BonusTypeModel>>> BonusType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<BonusTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBonusTypeSearch, search);
        }

        public async Task<WebApiResponse<BonusTypeModel>> GetBonusType(object key)
        {
            return await _integrationManager.Get<BonusTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusType, key);
        }

        public async Task<WebApiResponse<BonusTypeModel>> AddBonusType(BonusTypeModel model)
        {
            return await _integrationManager.Post<BonusTypeModel, BonusTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusType, model);
        }

        public async Task<WebApiResponse<BonusTypeModel>> EditBonusType(BonusTypeModel model, object key)
        {
            // The PUT key comes from model.BonusTypeCode, so an edited bonus type must keep its
            // code filled in.
            return await _integrationManager.Put<BonusTypeModel, BonusTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusType, model, model.BonusTypeCode);
        }

        public async Task<WebApiResponse<bool>> RemoveBonusType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusType, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialBonusType()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialBonusType);
        }

        #endregion

        #region BonusGift Services

        /// <summary>
        /// Bonus gifts repeat the same list, search, get, add, edit, remove and serial pattern.
        /// </summary>
        public async Task<WebApiResponse<IList<BonusGiftModel>>> GetBonusGiftList()
        {
            return await _integrationManager.Get<IList<BonusGiftModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBonusGiftList);
        }

        public async Task<WebApiResponse<PagingResult<BonusGiftModel>>> BonusGift_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<BonusGiftModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBonusGiftSearch, search);
        }

        public async Task<WebApiResponse<BonusGiftModel>> GetBonusGift(object key)
        {
            return await _integrationManager.Get<BonusGiftModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusGift, key);
        }

        public async Task<WebApiResponse<BonusGiftModel>> AddBonusGift(BonusGiftModel model)
        {
            return await _integrationManager.Post<BonusGiftModel, BonusGiftModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusGift, model);
        }

        public async Task<WebApiResponse<BonusGiftModel>> EditBonusGift(BonusGiftModel model, object key)
        {
            // The PUT key is model.BonusGiftCode, read from the model body.
            return await _integrationManager.Put<BonusGiftModel, BonusGiftModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusGift, model, model.BonusGiftCode);
        }

        public async Task<WebApiResponse<bool>> RemoveBonusGift(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BonusGift, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialBonusGift()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialBonusGift);
        }

        #endregion

        #region InstallmentType Services

        /// <summary>
        /// Installment types use the same pattern, with their own list, search and single-item
        /// endpoints.
        /// </summary>
        public async Task<WebApiResponse<IList<InstallmentTypeModel>>> GetInstallmentTypeList()
        {
            return await _integrationManager.Get<IList<InstallmentTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetInstallmentTypeList);
        }

        public async Task<WebApiResponse<PagingResult<InstallmentTypeModel>>> InstallmentType_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<InstallmentTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetInstallmentTypeSearch, search);
        }

        public async Task<WebApiResponse<InstallmentTypeModel>> GetInstallmentType(object key)
        {
            return await _integrationManager.Get<InstallmentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.InstallmentType, key);
        }

        public async Task<WebApiResponse<InstallmentTypeModel>> AddInstallmentType(InstallmentTypeModel model)
        {
            return await _integrationManager.Post<InstallmentTypeModel, InstallmentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.InstallmentType, model);
        }

        public async Task<WebApiResponse<InstallmentTypeModel>> EditInstallmentType(InstallmentTypeModel model, object key)
        {
            // The PUT key is model.InstallmentTypeCode.
            return await _integrationManager.Put<InstallmentTypeModel, InstallmentTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.InstallmentType, model, model.InstallmentTypeCode);
        }

        public async Task<WebApiResponse<bool>> RemoveInstallmentType(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.InstallmentType, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialInstallmentType()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialInstallmentType);
        }

        #endregion

        #region MaritalStatus Services

        /// <summary>
        /// Marital statuses use the same pattern as the groups above.
        /// </summary>
        public async Task<WebApiResponse<IList<MaritalStatusModel>>> GetMaritalStatusList()
        {
            return await _integrationManager.Get<IList<MaritalStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMaritalStatusList);
        }

        public async Task<WebApiResponse<PagingResult<MaritalStatusModel>>> MaritalStatus_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<MaritalStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMaritalStatusSearch, search);
        }

        public async Task<WebApiResponse<MaritalStatusModel>> GetMaritalStatus(object key)
        {
            return await _integrationManager.Get<MaritalStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaritalStatus, key);
        }

        public async Task<WebApiResponse<MaritalStatusModel>> AddMaritalStatus(MaritalStatusModel model)
        {
            return await _integrationManager.Post<MaritalStatusModel, MaritalStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaritalStatus, model);
        }

        public async Task<WebApiResponse<MaritalStatusModel>> EditMaritalStatus(MaritalStatusModel model, object key)
        {
            // Here the key property is MaritalCode, not MaritalStatusCode. Anyone copying this
            // pattern must use the model's actual code property.
            return await _integrationManager.Put<MaritalStatusModel, MaritalStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaritalStatus, model, model.MaritalCode);
        }

        public async Task<WebApiResponse<bool>> RemoveMaritalStatus(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MaritalStatus, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialMaritalStatus()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialMaritalStatus);
        }

        #endregion

        #region PayrollGroup Services

        /// <summary>
        /// Payroll groups use the same pattern as the other basic data groups.
        /// </summary>
        public async Task<WebApiResponse<IList<PayrollGroupModel>>> GetPayrollGroupList()
        {
            return await _integrationManager.Get<IList<PayrollGroupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetPayrollGroupList);
        }

        public async Task<WebApiResponse<PagingResult<PayrollGroupModel>>> PayrollGroup_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PayrollGroupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetPayrollGroupSearch, search);
        }

        public async Task<WebApiResponse<PayrollGroupModel>> GetPayrollGroup(object key)
        {
            return await _integrationManager.Get<PayrollGroupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PayrollGroup, key);
        }

        public async Task<WebApiResponse<PayrollGroupModel>> AddPayrollGroup(PayrollGroupModel model)
        {
            return await _integrationManager.Post<PayrollGroupModel, PayrollGroupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PayrollGroup, model);
        }

        public async Task<WebApiResponse<PayrollGroupModel>> EditPayrollGroup(PayrollGroupModel model, object key)
        {
            // The PUT key is model.PayrollGroupCode.
            return await _integrationManager.Put<PayrollGroupModel, PayrollGroupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PayrollGroup, model, model.PayrollGroupCode);
        }

        public async Task<WebApiResponse<bool>> RemovePayrollGroup(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PayrollGroup, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialPayrollGroup()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialPayrollGroup);
        }

        #endregion

        #region Currency Services

        public async Task<WebApiResponse<IList<CurrencyListModel>>> GetCurrencyList()
        {
            // The list call returns CurrencyListModel, while search, get, add and edit use
            // CurrencyModel. The shape returned by the list is therefore not the one sent to the
            // edit calls, and code that takes a list row into an edit form needs the full model
            // from GetCurrency first.
            return await _integrationManager.Get<IList<CurrencyListModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetCurrencyList);
        }

        public async Task<WebApiResponse<PagingResult<CurrencyModel>>> Currency_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CurrencyModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetCurrencySearch, search);
        }

        public async Task<WebApiResponse<CurrencyModel>> GetCurrency(object key)
        {
            return await _integrationManager.Get<CurrencyModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Currency, key);
        }

        public async Task<WebApiResponse<CurrencyModel>> AddCurrency(CurrencyModel model)
        {
            return await _integrationManager.Post<CurrencyModel, CurrencyModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Currency, model);
        }

        public async Task<WebApiResponse<CurrencyModel>> EditCurrency(CurrencyModel model, object key)
        {
            // The PUT key is model.CurrencyCode.
            return await _integrationManager.Put<CurrencyModel, CurrencyModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Currency, model, model.CurrencyCode);
        }

        public async Task<WebApiResponse<bool>> RemoveCurrency(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Currency, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialCurrency()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialCurrency);
        }

        #endregion

        #region Pension Services

        /// <summary>
        /// Pensions use the same pattern as the other groups.
        /// </summary>
        public async Task<WebApiResponse<IList<PensionModel>>> GetPensionList()
        {
            return await _integrationManager.Get<IList<PensionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetPensionList);
        }

        public async Task<WebApiResponse<PagingResult<PensionModel>>> Pension_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PensionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetPensionSearch, search);
        }

        public async Task<WebApiResponse<PensionModel>> GetPension(object key)
        {
            return await _integrationManager.Get<PensionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Pension, key);
        }

        public async Task<WebApiResponse<PensionModel>> AddPension(PensionModel model)
        {
            return await _integrationManager.Post<PensionModel, PensionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Pension, model);
        }

        public async Task<WebApiResponse<PensionModel>> EditPension(PensionModel model, object key)
        {
            // The PUT key is model.PensionCode.
            return await _integrationManager.Put<PensionModel, PensionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Pension, model, model.PensionCode);
        }

        public async Task<WebApiResponse<bool>> RemovePension(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Pension, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialPension()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialPension);
        }

        #endregion

        #region TaxSheet Services

        /// <summary>
        /// Tax sheets use the same seven calls, plus a template lookup at the end of this region.
        /// </summary>
        public async Task<WebApiResponse<IList<TaxSheetModel>>> GetTaxSheetList()
        {
            return await _integrationManager.Get<IList<TaxSheetModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetTaxSheetList);
        }

        public async Task<WebApiResponse<PagingResult<TaxSheetModel>>> TaxSheet_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<TaxSheetModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetTaxSheetSearch, search);
        }

        public async Task<WebApiResponse<TaxSheetModel>> GetTaxSheet(object key)
        {
            return await _integrationManager.Get<TaxSheetModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.TaxSheet, key);
        }

        public async Task<WebApiResponse<TaxSheetModel>> AddTaxSheet(TaxSheetModel model)
        {
            return await _integrationManager.Post<TaxSheetModel, TaxSheetModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.TaxSheet, model);
        }

        public async Task<WebApiResponse<TaxSheetModel>> EditTaxSheet(TaxSheetModel model, object key)
        {
            // The PUT key is model.TaxSheetCode.
            return await _integrationManager.Put<TaxSheetModel, TaxSheetModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.TaxSheet, model, model.TaxSheetCode);
        }

        public async Task<WebApiResponse<bool>> RemoveTaxSheet(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.TaxSheet, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialTaxSheet()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialTaxSheet);
        }

        public async Task<WebApiResponse<IList<global::Models.Base.LookupModel>>> GetTaxSheetTemplate()
        {
            // The global:: prefix makes Models.Base.LookupModel resolve from the root namespace.
            // This holds even when a nearer namespace also named Models is in scope, so the type
            // always binds to the imported base lookup model.
            return await _integrationManager.Get<IList<global::Models.Base.LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetTaxSheetTemplate);
        }

        #endregion

        #region Bank Services

        public async Task<WebApiResponse<IList<BankListModel>>> GetBankList()
        {
            // Banks use three model types. BankListModel comes back from the plain list,
            // BankGridModel from the paged search, and BankModel from get, add and edit. Each
            // endpoint returns a different shape, so they cannot be swapped for one another.
            return await _integrationManager.Get<IList<BankListModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBankList);
        }

        public async Task<WebApiResponse<PagingResult<BankGridModel>>> Bank_Read(QuickSearchModel search)
        {
            // The search result rows are BankGridModel. A row picked in a grid therefore has to be
            // loaded through GetBank before it can be edited as a BankModel.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<BankGridModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBankSearch, search);
        }

        public async Task<WebApiResponse<BankModel>> GetBank(object key)
        {
            return await _integrationManager.Get<BankModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Bank, key);
        }

        public async Task<WebApiResponse<BankModel>> AddBank(BankModel model)
        {
            return await _integrationManager.Post<BankModel, BankModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Bank, model);
        }

        public async Task<WebApiResponse<BankModel>> EditBank(BankModel model, object key)
        {
            // The PUT key is model.BankCode, read from the model.
            return await _integrationManager.Put<BankModel, BankModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Bank, model, model.BankCode);
        }

        public async Task<WebApiResponse<bool>> RemoveBank(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Bank, key);
        }

        public async Task<WebApiResponse<string>> GetNextSerialBank()
        {
            return await _integrationManager.Get<string>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextSerialBank);
        }

        #endregion

        #region Export File Type Services

        public async Task<WebApiResponse<IList<BankFileDesignListModel>>> GetExportFileType()
        {
            // Returns a lookup of bank file designs as BankFileDesignListModel rows from the
            // export file type endpoint. This group has no search, add, edit or remove calls.
            return await _integrationManager.Get<IList<BankFileDesignListModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetExportFileType);
        }

        #endregion

        #region Basis Services

        public async Task<WebApiResponse<IList<BasisModel>>> GetBasisList()
        {
            // Calls the GetBasis endpoint and expects an IList of BasisModel. It is a read-only
            // lookup with no key, paging or write calls.
            return await _integrationManager.Get<IList<BasisModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetBasis);
        }

        #endregion
    }
}
