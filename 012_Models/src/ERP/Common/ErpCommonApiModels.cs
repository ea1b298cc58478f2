using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.ERP.Common
{
    /// <summary>The financial branch, as the general ledger API takes and returns it.</summary>
    public partial class FinancialBranchModel
    {
        public int? FinancialBranchCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The follow list, as the general ledger API takes and returns it.</summary>
    public partial class FollowListModel
    {
    }

    /// <summary>The general preparation, as the general ledger API takes and returns it.</summary>
    public partial class GeneralPreparationModel
    {
    }

    /// <summary>The supplier group, as the general ledger API takes and returns it.</summary>
    public partial class SupplierGroupModel
    {
        public int? SupplierGroupCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The supplier, as the general ledger API takes and returns it.</summary>
    public partial class SupplierModel
    {
        public int? SupplierCode { get; set; }
        public string SupplierSerial { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        public int? SupplierGroupCode { get; set; }
        public int? AccountCode { get; set; }
        public bool IsActive { get; set; }
        /// <summary>1 for a supplier, 2 for a customer (both are kept as suppliers).</summary>
        public int RowType { get; set; }
        public List<SupplierContactDataModel> SupplierContactData { get; set; } = new List<SupplierContactDataModel>();
    }

    /// <summary>A contact of a supplier or customer.</summary>
    public partial class SupplierContactDataModel
    {
        public int SupplierCode { get; set; }
        public string ContactName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }

    /// <summary>The supplier search, as the general ledger API takes and returns it.</summary>
    public partial class SupplierSearch : QuickSearchModel
    {
    }
}
