using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.ERP.GL
{
    /// <summary>The accounts chart level, as the general ledger API takes and returns it.</summary>
    public partial class AccountsChartLevelModel
    {
        public int? AccountsChartLevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The accounts chart, as the general ledger API takes and returns it.</summary>
    public partial class AccountsChartModel
    {
        public int? AccountsChartCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The bank list, as the general ledger API takes and returns it.</summary>
    public partial class BankListModel
    {
    }

    /// <summary>The bank, as the general ledger API takes and returns it.</summary>
    public partial class BankModel
    {
        public int? BankCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The banks account, as the general ledger API takes and returns it.</summary>
    public partial class BanksAccountModel
    {
    }

    /// <summary>The cancel financial transaction posting, as the general ledger API takes and returns it.</summary>
    public partial class CancelFinancialTransactionPostingModel
    {
        public int? CashTransactionCode { get; set; }
        public int CashTransactionTypeCode { get; set; }
    }

    /// <summary>The cash transaction, as the general ledger API takes and returns it.</summary>
    public partial class CashTransactionModel
    {
        public int? CashTransactionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The cash transaction type, as the general ledger API takes and returns it.</summary>
    public partial class CashTransactionTypeModel
    {
    }

    /// <summary>The cost center chart level, as the general ledger API takes and returns it.</summary>
    public partial class CostCenterChartLevelModel
    {
        public int? CostCenterChartLevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The cost center chart, as the general ledger API takes and returns it.</summary>
    public partial class CostCenterChartModel
    {
        public int? CostCenterChartCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The cost center status, as the general ledger API takes and returns it.</summary>
    public partial class CostCenterStatusModel
    {
    }

    /// <summary>The expense due, as the general ledger API takes and returns it.</summary>
    public partial class ExpenseDueModel
    {
        public int? ExpenseDueCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The expense grid, as the general ledger API takes and returns it.</summary>
    public partial class ExpenseGridModel
    {
    }

    /// <summary>The expense, as the general ledger API takes and returns it.</summary>
    public partial class ExpenseModel
    {
        public int? ExpenseCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The expenses category, as the general ledger API takes and returns it.</summary>
    public partial class ExpensesCategoryModel
    {
        public int? ExpensesCategoryCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The financial transaction posting, as the general ledger API takes and returns it.</summary>
    public partial class FinancialTransactionPostingModel
    {
        public int? CashTransactionCode { get; set; }
        public int CashTransactionTypeCode { get; set; }
    }

    /// <summary>The financial year get, as the general ledger API takes and returns it.</summary>
    public partial class FinancialYearGetModel
    {
    }

    /// <summary>The financial year grid, as the general ledger API takes and returns it.</summary>
    public partial class FinancialYearGridModel
    {
    }

    /// <summary>The financial year, as the general ledger API takes and returns it.</summary>
    public partial class FinancialYearModel
    {
        public int? FinancialYearCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The financial years suspend period with added name, as the general ledger API takes and returns it.</summary>
    public partial class FinancialYearsSuspendPeriodWithAddedNameModel
    {
    }

    /// <summary>The journal header, as the general ledger API takes and returns it.</summary>
    public partial class JournalHeaderModel
    {
        public int? JournalHeaderCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The journal header posting, as the general ledger API takes and returns it.</summary>
    public partial class JournalHeaderPostingModel
    {
    }

    /// <summary>The journal type, as the general ledger API takes and returns it.</summary>
    public partial class JournalTypeModel
    {
        public int? JournalTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The opening balance, as the general ledger API takes and returns it.</summary>
    public partial class OpeningBalanceModel
    {
        public int? OpeningBalanceCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The safe, as the general ledger API takes and returns it.</summary>
    public partial class SafeModel
    {
        public int? SafeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The safe search, as the general ledger API takes and returns it.</summary>
    public partial class SafeSearchModel : QuickSearchModel
    {
    }

    /// <summary>The search cash transaction, as the general ledger API takes and returns it.</summary>
    public partial class SearchCashTransactionModel : QuickSearchModel
    {
    }

    /// <summary>The search expense due, as the general ledger API takes and returns it.</summary>
    public partial class SearchExpenseDueModel : QuickSearchModel
    {
    }

    /// <summary>The search journal header, as the general ledger API takes and returns it.</summary>
    public partial class SearchJournalHeaderModel : QuickSearchModel
    {
    }

    /// <summary>The search opening balance, as the general ledger API takes and returns it.</summary>
    public partial class SearchOpeningBalanceModel : QuickSearchModel
    {
    }

    /// <summary>The kinds of the cash transactions (vouchers).</summary>
    public enum CashTransactionTypeEnum
    {
        CashReceipt = 1,
        CashPayment = 2,
        Transfer = 3
    }

    /// <summary>The taxes type, as the general ledger API takes and returns it.</summary>
    public partial class TaxesTypeModel
    {
        public int? TaxesTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
