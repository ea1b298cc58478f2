using System;

namespace Models.WorkFlow
{
    /// <summary>The filter of the employee's request history (the signature screens' history popup).</summary>
    public partial class HistorySearch
    {
        /// <summary>The request type, by its WF_RequestType id.</summary>
        public int RequestType { get; set; }
        public int SrchUserId { get; set; }
        public int? HistoryEmployeeId { get; set; }
        /// <summary>The branch of a client's vacation (read from the branch's API), null for this company's own requests.</summary>
        public int? HistoryBranchId { get; set; }
        public DateTime? SrchHistoryFromDate { get; set; }
        public DateTime? SrchHistoryToDate { get; set; }
        /// <summary>The requests' department approval (0 pending, 1 accepted, 2 refused), all when null.</summary>
        public int? SrchHistoryResultStatus { get; set; }
    }

    /// <summary>One request of the employee's request history.</summary>
    public partial class EmployeeRequestHistoryModel
    {
        public int? EmployeeCode { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public byte? DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
    }

    public partial class RequestSearch
    {
        public byte? SrchRequestStatus { get; set; }
        public int? SrchBranchId { get; set; }
    }

    /// <summary>A request state (table WF_RequestStatus: RequestStatusCode, RequestStatusName, RequestStatusNameEn).</summary>
    public partial class RequestStatusModel
    {
        public byte RequestStatusCode { get; set; }
        public string RequestStatusName { get; set; }
        public string RequestStatusNameEn { get; set; }
    }

    public partial class ApiCombinedVacationsRequestModel
    {
        public int EmployeeId { get; set; }
        public DateTime AddDate { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public byte? DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public RequestStatusModel WfRequestStatus { get; set; }
    }
}
