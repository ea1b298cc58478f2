using System;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The monthly effect figures a signer with the right changes, sent with the signature.</summary>
    public partial class ApiUpdateMonthlyEffectReqPropertyModel
    {
        public decimal? Amount { get; set; }
        public string CostCenter { get; set; }
        public int? ClosingNumber { get; set; }
        public int? Period { get; set; }
        public int? PYEAR { get; set; }
        public DateTime CreationDate { get; set; }
        public int? CreatedBy { get; set; }
        public bool fromSaveIndex { get; set; }
    }
}
