/*
 * Declares the asynchronous operations behind the general-ledger features: cost centers, the
 * accounts chart and its levels, journal types and entries, taxes, safes, banks, opening balances,
 * cash transactions and vouchers, financial years, expenses, suppliers and customers. Every member
 * returns a Task of WebApiResponse, so callers await the call and then read the wrapped payload of
 * the stated type. Most regions repeat one shape: Add takes a model, Edit takes a model plus an
 * untyped key, a parameterless Get returns a list, Get(object key) returns one item, and Remove
 * returns a bool. Only signatures are declared here; the behaviour belongs to whatever class
 * implements the interface.
 */
#region Using Directives

using Models.ERP.Common;
using Models.ERP.GL;
using SharedKernel;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Base;

#endregion
namespace ERPWeb.Areas.GenerlLedger.IServices
{
    /// <summary>
    /// Each implementing class fails to compile until it supplies every member below, so adding or
    /// changing a signature here means updating each implementation at the same time.
    /// </summary>
    public interface IApiGenerlLedgerService
    {
        #region CostCenterChart
        /// <summary>
        /// The created model comes back wrapped in the response, so callers can read values filled
        /// in during the add instead of reusing the object they sent.
        /// </summary>
        Task<WebApiResponse<CostCenterChartModel>> AddCostCenterChart(CostCenterChartModel costCenterChart);
        /// <summary>
        /// The key is typed object, so the compiler does not check it; callers must pass whatever
        /// key type the implementation expects, or the mismatch only shows up at run time.
        /// </summary>
        Task<WebApiResponse<CostCenterChartModel>> EditCostCenterChart(CostCenterChartModel model, object key);
        Task<WebApiResponse<IList<CostCenterChartModel>>> GetCostCenterChart();
        /// <summary>
        /// The overload is chosen by argument count alone: GetCostCenterChart() yields the whole
        /// list, while passing a key yields a single model.
        /// </summary>
        Task<WebApiResponse<CostCenterChartModel>> GetCostCenterChart(object key);
        Task<WebApiResponse<IList<CostCenterChartModel>>> GetCostCenterChartsNotMain();
        /// <summary>
        /// The parentId is nullable, so a call with null is allowed by the signature; the next
        /// serial comes back inside a full CostCenterChartModel rather than as a bare string.
        /// </summary>
        Task<WebApiResponse<CostCenterChartModel>> GetNextCostCenterChartSerialNo(int? parentId);
        /// <summary>
        /// The result is a bool wrapped in WebApiResponse, so callers should inspect the wrapper as
        /// well as the flag.
        /// </summary>
        Task<WebApiResponse<bool>> RemoveCostCenterChart(object key);
        #endregion

        #region AccountsChart
        Task<WebApiResponse<AccountsChartModel>> AddAccountsChart(AccountsChartModel accountsChart);
        Task<WebApiResponse<AccountsChartModel>> EditAccountsChart(AccountsChartModel model, object key);
        Task<WebApiResponse<IList<AccountsChartModel>>> GetAccountsChart();
        Task<WebApiResponse<AccountsChartModel>> GetAccountsChart(object key);
        /// <summary>
        /// This and the next three methods return LookupModel lists, a shared shape for simple
        /// lookup data, rather than dedicated model types.
        /// </summary>
        Task<WebApiResponse<IList<LookupModel>>> GetAccountsChartCategories();
        Task<WebApiResponse<IList<LookupModel>>> GetJournalStatus();
        Task<WebApiResponse<IList<LookupModel>>> GetCashTransactionTargetType();
        Task<WebApiResponse<IList<LookupModel>>> GetCashTransactionType();
        /// <summary>
        /// Mirrors GetNextCostCenterChartSerialNo: a nullable parent code in, a full
        /// AccountsChartModel out carrying the next serial.
        /// </summary>
        Task<WebApiResponse<AccountsChartModel>> GetAccountsChartNextSerialNo(int? parentId);
        Task<WebApiResponse<IList<AccountsChartModel>>> GetAccountsChartNotMain();
        /// <summary>
        /// The category code is nullable, so null is a legal argument under this signature.
        /// </summary>
        Task<WebApiResponse<IList<AccountsChartModel>>> GetAccountsChartNotMainByCategoryCode(int? CategoryCode);
        /// <summary>
        /// Unlike most key parameters in this interface, the account chart code here is a
        /// non-nullable int, so a value must always be supplied.
        /// </summary>
        Task<WebApiResponse<IList<LookupModel>>> GetCategoriesByAccountChartCode(int accountChartCode);
        /// <summary>
        /// Lives in the AccountsChart region although its result is a list of
        /// CostCenterStatusModel.
        /// </summary>
        Task<WebApiResponse<IList<CostCenterStatusModel>>> GetCostCenterStatus();
        Task<WebApiResponse<IList<AccountsChartModel>>> GetCustomersAccountsChartNotMain();
        Task<WebApiResponse<IList<FollowListModel>>> GetFollowList();
        Task<WebApiResponse<IList<AccountsChartModel>>> GetNotCustomersNotVendorsAccountsChartNotMain();
        Task<WebApiResponse<IList<AccountsChartModel>>> GetVendorsAccountsChartNotMain();
        Task<WebApiResponse<bool>> RemoveAccountsChart(object key);
        #endregion

        #region JournalType
        Task<WebApiResponse<JournalTypeModel>> AddJournalType(JournalTypeModel model);
        /// <summary>
        /// Takes no arguments and returns a PostedFileDataModel, the same type that
        /// ImportJournalTypeFromFile accepts and returns.
        /// </summary>
        Task<WebApiResponse<PostedFileDataModel>> DownloadJournalTypeTemplateFile();
        Task<WebApiResponse<JournalTypeModel>> EditJournalType(JournalTypeModel model, object key);
        Task<WebApiResponse<IList<JournalTypeModel>>> GetJournalType();
        Task<WebApiResponse<JournalTypeModel>> GetJournalType(object key);
        /// <summary>
        /// The _Read methods take a search model and return a PagingResult, the paged form of the
        /// data, while GetJournalTypeList returns a plain list.
        /// </summary>
        Task<WebApiResponse<PagingResult<JournalTypeModel>>> GetJournalType_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<JournalTypeModel>>> GetJournalTypeList();
        /// <summary>
        /// Returns the next serial as a string, unlike the chart methods that wrap it in a model.
        /// </summary>
        Task<WebApiResponse<string>> GetJournalTypeNextSerialNo();
        /// <summary>
        /// The same PostedFileDataModel type is both the argument and the wrapped result of the
        /// import.
        /// </summary>
        Task<WebApiResponse<PostedFileDataModel>> ImportJournalTypeFromFile(PostedFileDataModel model);
        Task<WebApiResponse<bool>> RemoveJournalType(object key);

        #endregion

        #region TaxesType
        Task<WebApiResponse<TaxesTypeModel>> AddTaxesType(TaxesTypeModel model);
        Task<WebApiResponse<TaxesTypeModel>> EditTaxesType(TaxesTypeModel model, object key);
        Task<WebApiResponse<IList<TaxesTypeModel>>> GetTaxesType();
        Task<WebApiResponse<TaxesTypeModel>> GetTaxesType(object key);
        Task<WebApiResponse<PagingResult<TaxesTypeModel>>> GetTaxesType_Read(QuickSearchModel search);
        /// <summary>
        /// This is the one list method in the file typed List rather than IList, so callers receive
        /// the concrete list type here.
        /// </summary>
        Task<WebApiResponse<List<TaxesTypeModel>>> GetTaxesTypeList();
        Task<WebApiResponse<bool>> RemoveTaxesType(object key);
        #endregion

        #region Safe
        Task<WebApiResponse<SafeModel>> AddSafe(SafeModel model);
        Task<WebApiResponse<PostedFileDataModel>> DownloadSafeTemplateFile();
        Task<WebApiResponse<SafeModel>> EditSafe(SafeModel model, object key);
        Task<WebApiResponse<IList<SafeModel>>> GetSafe();
        Task<WebApiResponse<SafeModel>> GetSafe(object key);
        /// <summary>
        /// Unlike the quick-search _Read methods, the safe grid takes its own SafeSearchModel.
        /// </summary>
        Task<WebApiResponse<PagingResult<SafeModel>>> GetSafe_Read(SafeSearchModel search);
        Task<WebApiResponse<IList<SafeModel>>> GetSafeList();
        Task<WebApiResponse<PostedFileDataModel>> ImportSafeFromFile(PostedFileDataModel model);
        Task<WebApiResponse<bool>> RemoveSafe(object key);
        #endregion

        #region Bank
        Task<WebApiResponse<BankModel>> AddBank(BankModel model);
        Task<WebApiResponse<BankModel>> EditBank(BankModel model, object key);
        Task<WebApiResponse<IList<BankModel>>> GetBank();
        Task<WebApiResponse<BankModel>> GetBank(object key);
        Task<WebApiResponse<PagingResult<BankModel>>> GetBank_Read(QuickSearchModel search);
        /// <summary>
        /// Looks up a single BanksAccountModel by a nullable account code, so null is accepted by
        /// the signature.
        /// </summary>
        Task<WebApiResponse<BanksAccountModel>> GetBankAccount(int? bankAccountCode);
        /// <summary>
        /// Returns BankListModel items, a different type from the BankModel returned by GetBank().
        /// </summary>
        Task<WebApiResponse<IList<BankListModel>>> GetBankList();
        Task<WebApiResponse<bool>> RemoveBank(object key);
        #endregion

        #region GeneralPreparation
        Task<WebApiResponse<IList<GeneralPreparationModel>>> GetGeneralPreparation();
        /// <summary>
        /// GeneralPreparation exposes only a list read and a single save, with no separate add,
        /// edit or remove.
        /// </summary>
        Task<WebApiResponse<GeneralPreparationModel>> SaveGeneralPreparation(GeneralPreparationModel model);
        #endregion

        #region JournalHeader
        Task<WebApiResponse<JournalHeaderModel>> AddJournalHeader(JournalHeaderModel model);
        /// <summary>
        /// Takes and returns the same JournalHeaderModel as AddJournalHeader; the two differ only
        /// by the method called.
        /// </summary>
        Task<WebApiResponse<JournalHeaderModel>> AddJournalHeaderDraft(JournalHeaderModel model);
        Task<WebApiResponse<JournalHeaderModel>> EditJournalHeader(JournalHeaderModel model, object key);

        /// <summary>
        /// Returns FinancialBranchModel items from inside the JournalHeader region.
        /// </summary>
        Task<WebApiResponse<IList<FinancialBranchModel>>> GetFinancialBranchFromGenerlLedger();

        Task<WebApiResponse<IList<JournalHeaderModel>>> GetJournalHeader();
        Task<WebApiResponse<JournalHeaderModel>> GetJournalHeader(object key);
        /// <summary>
        /// Both this method and GetJournalHeader_Read take SearchJournalHeaderModel: this one
        /// returns a plain list, the other a PagingResult.
        /// </summary>
        Task<WebApiResponse<IList<JournalHeaderModel>>> SearchJournalHeaders(SearchJournalHeaderModel search);

        Task<WebApiResponse<PagingResult<JournalHeaderModel>>> GetJournalHeader_Read(SearchJournalHeaderModel search);
        /// <summary>
        /// The date is nullable, so callers may pass null; the serial comes back as a string.
        /// </summary>
        Task<WebApiResponse<string>> GetJournalHeaderSerial(DateTime? journalDate);
        /// <summary>
        /// Requires both a financial branch code and a journal type code as plain ints, plus a
        /// nullable date.
        /// </summary>
        Task<WebApiResponse<string>> GetJournalTypeFinancialBranchSerial(int financialBranchCode, int journalTypeCode, DateTime? CurrentDate);
        Task<WebApiResponse<bool>> RemoveJournalHeader(object key);
        /// <summary>
        /// This and ReverseJournalEntry take an existing journal header code as an int and return a
        /// JournalHeaderModel.
        /// </summary>
        Task<WebApiResponse<JournalHeaderModel>> RepeatJournalEntry(int journalHeaderCode);
        Task<WebApiResponse<JournalHeaderModel>> ReverseJournalEntry(int journalHeaderCode);
        #endregion

        #region JournalHeaderPosting
        /// <summary>
        /// The two All methods take no arguments and return bool, while the Selected variants take
        /// and return a JournalHeaderPostingModel.
        /// </summary>
        Task<WebApiResponse<bool>> JournalHeaderPostAll();
        Task<WebApiResponse<JournalHeaderPostingModel>> JournalHeaderPostSelected(JournalHeaderPostingModel model);
        Task<WebApiResponse<bool>> JournalHeaderPostCancelAll();
        Task<WebApiResponse<JournalHeaderPostingModel>> JournalHeaderPostCancelSelected(JournalHeaderPostingModel model);
        #endregion

        #region Opening Balance
        /// <summary>
        /// Opening balances have no parameterless list method; reading them goes through this paged
        /// search.
        /// </summary>
        Task<WebApiResponse<PagingResult<OpeningBalanceModel>>> SearchOpeningBalancesPaged(SearchOpeningBalanceModel searchOpeningBalanceModel);
        Task<WebApiResponse<OpeningBalanceModel>> GetOpeningBalance(object key);
        Task<WebApiResponse<OpeningBalanceModel>> AddOpeningBalance(OpeningBalanceModel model);
        Task<WebApiResponse<OpeningBalanceModel>> EditOpeningBalance(OpeningBalanceModel model, object key);
        Task<WebApiResponse<bool>> RemoveOpeningBalance(object key);

        /// <summary>
        /// Posting and unposting take no arguments and report only a bool.
        /// </summary>
        Task<WebApiResponse<bool>> OpeningBalancesPosting();
        Task<WebApiResponse<bool>> OpeningBalancesUnposting();
        /// <summary>
        /// Returns a concrete List of LookupModel, whereas the other lookup methods return IList.
        /// </summary>
        Task<WebApiResponse<List<LookupModel>>> GetCategoryDataByAccountsChartCode(int accountsChartCode);
        /// <summary>
        /// Returns a bool answering the question in the method name.
        /// </summary>
        Task<WebApiResponse<bool>> GetIsOpeningBalancesHasJournalEntries();
        #endregion

        #region Cash Transaction
        Task<WebApiResponse<CashTransactionModel>> AddCashTransaction(CashTransactionModel model);
        Task<WebApiResponse<CashTransactionModel>> EditCashTransaction(CashTransactionModel model, object key);
        Task<WebApiResponse<IList<CashTransactionModel>>> GetCashTransaction();
        Task<WebApiResponse<CashTransactionModel>> GetCashTransaction(object key);
        /// <summary>
        /// Returns the serial as an int, while the voucher serial overloads that take a date return
        /// strings.
        /// </summary>
        Task<WebApiResponse<int>> GetCashTransactionSerial();
        Task<WebApiResponse<List<CashTransactionTypeModel>>> GetCashTransactionTypesList();
        Task<WebApiResponse<bool>> RemoveCashTransaction(object key);
        Task<WebApiResponse<IList<CashTransactionModel>>> SearchCashTransactions(SearchCashTransactionModel searchCashTransaction);
        Task<WebApiResponse<PagingResult<CashTransactionModel>>> SearchCashTransactionsPaged(SearchCashTransactionModel searchCashTransaction);

        /// <summary>
        /// Each of the two posting methods takes a model and returns the same model type wrapped in
        /// the response.
        /// </summary>
        Task<WebApiResponse<CancelFinancialTransactionPostingModel>> CancelFinancialTransactionPosting(CancelFinancialTransactionPostingModel model);
        Task<WebApiResponse<FinancialTransactionPostingModel>> FinancialTransactionPosting(FinancialTransactionPostingModel model);
        #endregion

        #region Financial Year
        Task<WebApiResponse<FinancialYearModel>> AddFinancialYear(FinancialYearModel model);
        Task<WebApiResponse<FinancialYearModel>> EditFinancialYear(FinancialYearModel model, object key);
        Task<WebApiResponse<IList<FinancialYearModel>>> GetFinancialYear();
        /// <summary>
        /// The single-item overload returns FinancialYearGetModel while the list overload returns
        /// FinancialYearModel, so the two Get calls yield different types.
        /// </summary>
        Task<WebApiResponse<FinancialYearGetModel>> GetFinancialYear(object key);
        /// <summary>
        /// The paged read yields FinancialYearGridModel rows, a third type separate from both Get
        /// overloads.
        /// </summary>
        Task<WebApiResponse<PagingResult<FinancialYearGridModel>>> GetFinancialYear_Read(QuickSearchModel search);
        /// <summary>
        /// The lowercase name stays as declared; calls and implementations must match it exactly,
        /// since C# names are case-sensitive.
        /// </summary>
        Task<WebApiResponse<FinancialYearModel>> getFinancialYearByDate(DateTime? CurrentDate);
        Task<WebApiResponse<IList<FinancialYearModel>>> GetFinancialYearList();
        /// <summary>
        /// Takes a non-nullable financial year code and returns
        /// FinancialYearsSuspendPeriodWithAddedNameModel items.
        /// </summary>
        Task<WebApiResponse<IList<FinancialYearsSuspendPeriodWithAddedNameModel>>> GetFinancialYearsSuspendPeriodList(int financialYearCode);
        Task<WebApiResponse<bool>> RemoveFinancialYear(object key);
        /// <summary>
        /// Like SaveGetChartofAccountsLevel and SaveGetCostCenterChartLevel, this takes no
        /// arguments and returns a single model.
        /// </summary>
        Task<WebApiResponse<FinancialYearGetModel>> SaveGetFinancialYear();
        #endregion

        #region Chart of Accounts Levels
        Task<WebApiResponse<AccountsChartLevelModel>> AddChartofAccountsLevel(AccountsChartLevelModel model);
        Task<WebApiResponse<AccountsChartLevelModel>> EditChartofAccountsLevel(AccountsChartLevelModel model, object key);
        Task<WebApiResponse<IList<AccountsChartLevelModel>>> GetChartofAccountsLevel();
        Task<WebApiResponse<AccountsChartLevelModel>> GetChartofAccountsLevel(object key);
        Task<WebApiResponse<PagingResult<AccountsChartLevelModel>>> GetChartofAccountsLevel_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<AccountsChartLevelModel>>> GetChartofAccountsLevelList();
        Task<WebApiResponse<bool>> RemoveChartofAccountsLevel(object key);
        Task<WebApiResponse<AccountsChartLevelModel>> SaveGetChartofAccountsLevel();
        #endregion

        #region Expenses Category  
        Task<WebApiResponse<ExpensesCategoryModel>> AddExpensesCategory(ExpensesCategoryModel model);
        /// <summary>
        /// The expenses category code is nullable, so null is a legal argument under this
        /// signature.
        /// </summary>
        Task<WebApiResponse<bool>> CheckIfThereIsOtherDefaultItem(int? expensesCategoryCode);
        Task<WebApiResponse<ExpensesCategoryModel>> EditExpensesCategory(ExpensesCategoryModel model, object key);
        Task<WebApiResponse<IList<ExpensesCategoryModel>>> GetExpensesCategory();
        Task<WebApiResponse<ExpensesCategoryModel>> GetExpensesCategory(object key);
        Task<WebApiResponse<PagingResult<ExpensesCategoryModel>>> GetExpensesCategory_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<ExpensesCategoryModel>>> GetExpensesCategoryList();
        Task<WebApiResponse<bool>> RemoveExpensesCategory(object key);
        #endregion

        #region Expense
        Task<WebApiResponse<ExpenseModel>> AddExpense(ExpenseModel model);
        Task<WebApiResponse<ExpenseModel>> EditExpense(ExpenseModel model, object key);
        /// <summary>
        /// Returns one AccountsChartModel for a nullable expense code, linking the Expense region
        /// to the accounts chart types.
        /// </summary>
        Task<WebApiResponse<AccountsChartModel>> GetAccountsByExpenseCode(int? expenseCode);
        Task<WebApiResponse<IList<ExpenseModel>>> GetExpense();
        Task<WebApiResponse<ExpenseModel>> GetExpense(object key);
        /// <summary>
        /// The paged read yields ExpenseGridModel rows, a different type from the ExpenseModel
        /// returned by the Get methods.
        /// </summary>
        Task<WebApiResponse<PagingResult<ExpenseGridModel>>> GetExpense_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<ExpenseModel>>> GetExpenseByCategoryCode(int? categoryCode);
        Task<WebApiResponse<IList<ExpenseModel>>> GetExpenseList();
        Task<WebApiResponse<bool>> RemoveExpense(object key);
        #endregion

        #region Cost Centre Levels
        Task<WebApiResponse<CostCenterChartLevelModel>> AddCostCenterChartLevel(CostCenterChartLevelModel model);
        Task<WebApiResponse<CostCenterChartLevelModel>> EditCostCenterChartLevel(CostCenterChartLevelModel model, object key);
        Task<WebApiResponse<IList<CostCenterChartLevelModel>>> GetCostCenterChartLevel();
        Task<WebApiResponse<CostCenterChartLevelModel>> GetCostCenterChartLevel(object key);
        Task<WebApiResponse<PagingResult<CostCenterChartLevelModel>>> GetCostCenterChartLevel_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<CostCenterChartLevelModel>>> GetCostCenterChartLevelList();
        Task<WebApiResponse<bool>> RemoveCostCenterChartLevel(object key);
        /// <summary>
        /// Same argument-free, single-model shape as the other SaveGet methods.
        /// </summary>
        Task<WebApiResponse<CostCenterChartLevelModel>> SaveGetCostCenterChartLevel();
        #endregion

        #region Supplier
        Task<WebApiResponse<SupplierModel>> AddSupplier(SupplierModel model);
        Task<WebApiResponse<SupplierModel>> EditSupplier(SupplierModel model, object key);
        /// <summary>
        /// Returns the next supplier serial as a string with no parent or date argument.
        /// </summary>
        Task<WebApiResponse<string>> GetNextSupplierSerialNo();
        Task<WebApiResponse<IList<SupplierModel>>> GetSupplier();
        Task<WebApiResponse<SupplierModel>> GetSupplier(object key);
        /// <summary>
        /// Suppliers and customers both search with SupplierSearch through their Paged methods
        /// rather than a _Read method.
        /// </summary>
        Task<WebApiResponse<PagingResult<SupplierModel>>> GetSupplierPaged(SupplierSearch searchModel);
        Task<WebApiResponse<IList<SupplierModel>>> GetSuppliersList();
        Task<WebApiResponse<bool>> RemoveSupplier(object key);
        #endregion

        #region SupplierGroup
        Task<WebApiResponse<SupplierGroupModel>> AddSupplierGroup(SupplierGroupModel model);
        Task<WebApiResponse<SupplierGroupModel>> EditSupplierGroup(SupplierGroupModel model, object key);
        Task<WebApiResponse<IList<SupplierGroupModel>>> GetSupplierGroup();
        Task<WebApiResponse<SupplierGroupModel>> GetSupplierGroup(object key);
        Task<WebApiResponse<PagingResult<SupplierGroupModel>>> GetSupplierGroup_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<SupplierGroupModel>>> GetSupplierGroups();
        Task<WebApiResponse<bool>> RemoveSupplierGroup(object key);
        #endregion

        #region Customer
        /// <summary>
        /// Customers are declared with SupplierModel, so any change to that model affects both the
        /// supplier and the customer members.
        /// </summary>
        Task<WebApiResponse<SupplierModel>> AddCustomer(SupplierModel model);
        Task<WebApiResponse<SupplierModel>> EditCustomer(SupplierModel model, object key);
        Task<WebApiResponse<IList<SupplierModel>>> GetCustomer();
        Task<WebApiResponse<SupplierModel>> GetCustomer(object key);
        Task<WebApiResponse<PagingResult<SupplierModel>>> GetCustomerPaged(SupplierSearch searchModel);
        Task<WebApiResponse<IList<SupplierModel>>> GetCustomersList();
        Task<WebApiResponse<string>> GetNextCustomerSerialNo();
        Task<WebApiResponse<bool>> RemoveCustomer(object key);
        #endregion

        #region CustomerGroup
        /// <summary>
        /// Customer groups likewise use SupplierGroupModel and share its shape with the supplier
        /// groups.
        /// </summary>
        Task<WebApiResponse<SupplierGroupModel>> AddCustomerGroup(SupplierGroupModel model);
        Task<WebApiResponse<SupplierGroupModel>> EditCustomerGroup(SupplierGroupModel model, object key);
        Task<WebApiResponse<IList<SupplierGroupModel>>> GetCustomerGroup();
        Task<WebApiResponse<SupplierGroupModel>> GetCustomerGroup(object key);
        Task<WebApiResponse<PagingResult<SupplierGroupModel>>> GetCustomerGroup_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<SupplierGroupModel>>> GetCustomerGroups();
        Task<WebApiResponse<bool>> RemoveCustomerGroup(object key);
        #endregion

        #region Voucher Receipt
        /// <summary>
        /// Voucher receipts, payments and transfers all use CashTransactionModel and
        /// SearchCashTransactionModel, the same types as the Cash Transaction region.
        /// </summary>
        Task<WebApiResponse<CashTransactionModel>> AddVoucherReceipt(CashTransactionModel model);
        Task<WebApiResponse<CashTransactionModel>> EditVoucherReceipt(CashTransactionModel model, object key);
        /// <summary>
        /// The name is spelled SearcVoucherReceipts; callers and implementations must use that
        /// exact spelling.
        /// </summary>
        Task<WebApiResponse<IList<CashTransactionModel>>> SearcVoucherReceipts(SearchCashTransactionModel srchCashTransaction);
        Task<WebApiResponse<CashTransactionModel>> GetVoucherReceipt(object key);
        /// <summary>
        /// The receipt date is nullable and the serial comes back as a string.
        /// </summary>
        Task<WebApiResponse<string>> GetVoucherReceiptSerial(DateTime? voucherReceiptDate);
        Task<WebApiResponse<bool>> RemoveVoucherReceipt(object key);
        Task<WebApiResponse<PagingResult<CashTransactionModel>>> SearchVoucherReceiptPaged(SearchCashTransactionModel srchCashTransaction);
        Task<WebApiResponse<IList<CashTransactionModel>>> GetVoucherReceipt();
        #endregion

        #region Voucher Payment
        Task<WebApiResponse<CashTransactionModel>> AddVoucherPayment(CashTransactionModel model);
        Task<WebApiResponse<CashTransactionModel>> EditVoucherPayment(CashTransactionModel model, object key);
        Task<WebApiResponse<IList<CashTransactionModel>>> GetVoucherPayment();
        Task<WebApiResponse<CashTransactionModel>> GetVoucherPayment(object key);
        /// <summary>
        /// Two overloads share this name: this one takes no arguments and returns an int, while the
        /// next takes a nullable date and returns a string.
        /// </summary>
        Task<WebApiResponse<int>> GetVoucherPaymentSerial();
        /// <summary>
        /// The parameter is named voucherReceiptDate, so code passing a named argument must use
        /// that name.
        /// </summary>
        Task<WebApiResponse<string>> GetVoucherPaymentSerial(DateTime? voucherReceiptDate);
        Task<WebApiResponse<bool>> RemoveVoucherPayment(object key);
        Task<WebApiResponse<PagingResult<CashTransactionModel>>> SearchVoucherPaymentPaged(SearchCashTransactionModel srchCashTransaction);
        Task<WebApiResponse<IList<CashTransactionModel>>> SearcVoucherPayments(SearchCashTransactionModel srchCashTransaction);
        #endregion

        #region Expense Due
        Task<WebApiResponse<ExpenseDueModel>> AddExpenseDue(ExpenseDueModel model);
        Task<WebApiResponse<ExpenseDueModel>> EditExpenseDue(ExpenseDueModel model, object key);
        Task<WebApiResponse<IList<ExpenseDueModel>>> GetExpenseDue();
        Task<WebApiResponse<ExpenseDueModel>> GetExpenseDue(object key);
        Task<WebApiResponse<IList<ExpenseDueModel>>> GetExpenseDueList();
        /// <summary>
        /// GetExpenseDueListAll and GetExpenseDueList have identical signatures and differ only by
        /// name.
        /// </summary>
        Task<WebApiResponse<IList<ExpenseDueModel>>> GetExpenseDueListAll();
        Task<WebApiResponse<string>> GetExpenseDueSerial(DateTime? ExpenseDueDate);
        Task<WebApiResponse<bool>> RemoveExpenseDue(object key);
        /// <summary>
        /// Takes its own SearchExpenseDueModel and returns the paged form.
        /// </summary>
        Task<WebApiResponse<PagingResult<ExpenseDueModel>>> SearchExpenseDuesPaged(SearchExpenseDueModel searchExpenseDueModel);
        #endregion

        #region Voucher Transfer
        Task<WebApiResponse<CashTransactionModel>> AddVoucherTransfer(CashTransactionModel model);
        Task<WebApiResponse<CashTransactionModel>> EditVoucherTransfer(CashTransactionModel model, object key);
        Task<WebApiResponse<IList<CashTransactionModel>>> GetVoucherTransfer();
        Task<WebApiResponse<CashTransactionModel>> GetVoucherTransfer(object key);
        /// <summary>
        /// Like the payment serials, the transfer serial has an int overload without arguments and
        /// a string overload taking a nullable date.
        /// </summary>
        Task<WebApiResponse<int>> GetVoucherTransferSerial();
        Task<WebApiResponse<string>> GetVoucherTransferSerial(DateTime? voucherTransferDate);
        Task<WebApiResponse<bool>> RemoveVoucherTransfer(object key);
        Task<WebApiResponse<PagingResult<CashTransactionModel>>> SearchVoucherTransferPaged(SearchCashTransactionModel srchCashTransaction);
        /// <summary>
        /// Shares the Searc spelling with the receipt and payment searches and returns a plain
        /// list, while SearchVoucherTransferPaged returns the paged form.
        /// </summary>
        Task<WebApiResponse<IList<CashTransactionModel>>> SearcVoucherTransfers(SearchCashTransactionModel srchCashTransaction);
        #endregion
     }
}
