using System;
using System.Collections.Generic;
using Models.Common;
using Models.Personal;

namespace Models.WorkFlow.ApiDto
{
    // The master request fields the WorkFlow request screens read and set.
    public partial class ApiMasterRequestsModel
    {
        public EmployeeModel EmployeeInfo { get; set; }
        public SecurityUserModel CreatedByNavigation { get; set; }
        /// <summary>The creator's name in the screen's language (filled by the controller).</summary>
        public string CreatedByUser { get; set; }
        public string DepartmentName { get; set; }
        public ApiRequestTypeModel RequestTypeCodeNavigation { get; set; }
        /// <summary>A single uploaded file (name in the user's temp folder) and its content, base64.</summary>
        public string FileName { get; set; }
        public string Filebase64 { get; set; }
        /// <summary>The request is shown from the signature screen.</summary>
        public bool DisplayFromSig { get; set; }
        /// <summary>The user may start the workflow of the request at any time (privilege).</summary>
        public bool ProvideWorkflowAtAnyTime { get; set; }
        public List<MasterRequestsSignatureFileModel> MasterRequestsSignatureFiles { get; set; } = new List<MasterRequestsSignatureFileModel>();
    }

    public partial class ApiMasterRequestsSignatureModel
    {
        public int? UserCode { get; set; }
        public int Turn { get; set; }
        /// <summary>HH:mm:ss of the signature.</summary>
        public string SignatureTime { get; set; }
        public List<MasterRequestsSignatureFileModel> MasterRequestsSignatureFiles { get; set; } = new List<MasterRequestsSignatureFileModel>();
    }

    public partial class ApiMasterRequestsFileModel
    {
        public string Filebase64 { get; set; }
    }

    public partial class ApiTrackModel
    {
        public int? TrackId { get; set; }
        public string TrackName { get; set; }
        public string TrackNameEn { get; set; }
        public bool IsOrdered { get; set; }
        public bool IsOverloadBudget { get; set; }
        public string PositionName { get; set; }
        public string CostCenterName { get; set; }
        public DateTime? ContractEndDate { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    // The request-type parts of a master request that the WorkFlow screens use.
    public partial class ApiMasterRequestsModel
    {
        public FinancialPaymentRequestModel FinancialPaymentRequestNavigations { get; set; }
        public BonusesRequestModel BonusesRequestNavigations { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>The financial payment part of a master request.</summary>
    public partial class FinancialPaymentRequestModel
    {
        public int MasterRequestCode { get; set; }
    }

    /// <summary>The bonus part of a master request.</summary>
    public partial class BonusesRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int? BonusMonth { get; set; }
        public int? BonusYear { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public FinancialPaymentHrRequestModel FinancialPaymentHrRequestNavigations { get; set; }
        public BackToWorkRequestModel BackToWorkRequest { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>The HR financial payment part of a master request, with its detail rows.</summary>
    public partial class FinancialPaymentHrRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int? CostCenterCode { get; set; }
        public System.Collections.Generic.List<FinancialPaymentHrRequestDetailModel> FinancialPaymentHrRequestDetails { get; set; } = new System.Collections.Generic.List<FinancialPaymentHrRequestDetailModel>();
    }

    /// <summary>One payment row of an HR financial payment request.</summary>
    public partial class FinancialPaymentHrRequestDetailModel
    {
        public int MasterRequestCode { get; set; }
        public int? FinancialPaymentTypeCode { get; set; }
        public int? CostCenterCode { get; set; }
    }

    /// <summary>The back-to-work part of a master request.</summary>
    public partial class BackToWorkRequestModel
    {
        public int MasterRequestCode { get; set; }
        public System.DateTime? BackToWorkDate { get; set; }
        public string BackToWorkDateHijri { get; set; }
    }

    public partial class FinancialPaymentHRReqtCustomDetailsModel
    {
        public ApiDto.ApiMasterRequestsModel RequestDetails { get; set; }
        public System.Collections.Generic.List<FinancialPaymentTypeModel> FinancialPaymentTypes { get; set; } = new System.Collections.Generic.List<FinancialPaymentTypeModel>();
        public System.Collections.Generic.List<MasterRequestsSignatureFileModel> PreviousMasterRequestsSignatureFiles { get; set; } = new System.Collections.Generic.List<MasterRequestsSignatureFileModel>();
    }

    public partial class PrepareForFingerAreaEmployeeSignatureSaveModel
    {
        public ApiDto.ApiMasterRequestsModel MasterRequest { get; set; }
        public Personal.EmployeeModel EmployeeInfoNavigations { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedCommentMandatory { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public HousingEmployeeRequestModel HousingEmployeeRequestNavigations { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>The employee housing part of a master request.</summary>
    public partial class HousingEmployeeRequestModel
    {
        public int MasterRequestCode { get; set; }
        public System.DateTime? HousingDate { get; set; }
    }
}
