using SSTArchitectureBase.Paging;

namespace Models.WorkFlow
{
    /// <summary>The follow request screen's members: the request, and the employee's visa, air ticket and salary advance under it.</summary>
    public partial class FollowRequestModel
    {
        public int? EmployeeCode { get; set; }
        public string VisaAttachment { get; set; }
        public int? VisaSerial { get; set; }
        public string AirTicketAttachment { get; set; }
        public int? AirTicketSerial { get; set; }
        public string SalaryAdvanceAttachment { get; set; }
        public int? DepartmentApproval { get; set; }
    }

    public partial class FollowRequestVisaModel
    {
        public int? FollowRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public int? VisaSerial { get; set; }
        /// <summary>The uploaded file's name in the user's temp folder.</summary>
        public string VisaAttachment { get; set; }
        public byte[] FileContent { get; set; }
    }

    public partial class FollowRequestAirTicketModel
    {
        public int? FollowRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public int? AirTicketSerial { get; set; }
        public string AirTicketAttachment { get; set; }
        public byte[] FileContent { get; set; }
    }

    public partial class FollowRequestSalaryAdvanceModel
    {
        public int? FollowRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public int? DepartmentApproval { get; set; }
        public string SalaryAdvanceAttachment { get; set; }
        public byte[] FileContent { get; set; }
    }

    public partial class FollowRequestSearch
    {
        public int? SrchUserId { get; set; }
        public PagingRequest PagingRequest { get; set; }
    }

    public partial class CloseFollowRequestModel
    {
        public int FollowRequestCode { get; set; }
        public bool IsClosed { get; set; }
    }
}
