using System;

namespace Models.WorkFlow
{
    // The fields the WorkFlow lookup screens set and read on the workflow API's models.
    public partial class WFCostCenterModel
    {
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }

    public partial class FinancialPaymentTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }

    public partial class FingerPrintTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The type is used for the fingerprints taken in (or out of) a project.</summary>
        public bool? FingerPrintByProject { get; set; }
    }

    public partial class CompensationAllowanceTypesModel
    {
        /// <summary>1: the allowance is paid (factor type 11), 2: it is added to the balance (balance factor type 11).</summary>
        public int? AllowanceType { get; set; }
        public int? FactorTypeCode { get; set; }
        public int? BalanceFactorTypeCode { get; set; }
    }

    public partial class LetterAuthorityModel
    {
        public int? Audit_CreatedBy { get; set; }
        public DateTime? Audit_CreationDate { get; set; }
        public int? Audit_ModifiedBy { get; set; }
        public DateTime? Audit_ModificationDate { get; set; }
    }

    public partial class letterTypeModel
    {
        public int? Audit_CreatedBy { get; set; }
        public DateTime? Audit_CreationDate { get; set; }
        public int? Audit_ModifiedBy { get; set; }
        public DateTime? Audit_ModificationDate { get; set; }
    }
}

namespace Models.WorkFlow
{
    public partial class GeneralRequestTypeModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class MasterRequestsSignatureFileModel
    {
        public string Filebase64 { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>What a signer's screen shows of a financial payment request.</summary>
    public partial class FinancialPaymentReqtCustomDetailsSignModel
    {
        public ApiDto.ApiMasterRequestsModel RequestDetails { get; set; }
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public System.Collections.Generic.List<MasterRequestsSignatureFileModel> PreviousMasterRequestsSignatureFiles { get; set; } = new System.Collections.Generic.List<MasterRequestsSignatureFileModel>();
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
    }

    /// <summary>What a signer's screen shows of a bonus request.</summary>
    public partial class BonusRequestCustomDetailsSignModel
    {
        public ApiDto.ApiMasterRequestsModel RequestDetails { get; set; }
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedCommentMandatory { get; set; }
    }
}
