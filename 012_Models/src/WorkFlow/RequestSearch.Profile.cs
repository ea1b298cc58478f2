using SSTArchitectureBase.Paging;

namespace Models.WorkFlow
{
    /// <summary>The search fields of a request search and the search for an employee's approved requests.</summary>
    public partial class RequestSearch
    {
        public bool DeptAccepted { get; set; }
        public int SrchUserId { get; set; }
        public int? SrchEmployeeId { get; set; }
        public byte? SrchMainType { get; set; }
        public int SrchRequestType { get; set; }
        public PagingRequest PagingRequest { get; set; }

        /// <summary>The accepted requests of one type that an employee made (as the academic profile lists them).</summary>
        public static RequestSearch CreateSerchToGetApprovedRequestForEmp(int userId, int employeeCode, int requestType, PagingRequest pagingRequest)
        {
            return new RequestSearch()
            {
                DeptAccepted = true,
                SrchUserId = userId,
                SrchEmployeeId = employeeCode,
                SrchMainType = (byte)SystemOperationTypes.Requests,
                SrchRequestType = requestType,
                PagingRequest = pagingRequest,
            };
        }
    }
}
