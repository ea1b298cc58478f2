using System;
using System.Collections.Generic;
using Models.Common;
using Models.Personal;

namespace Models.WorkFlow.ApiDto
{
    // The master request fields the WorkFlow request screens (A-L) read and set.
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
