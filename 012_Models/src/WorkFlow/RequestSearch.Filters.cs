using System;

namespace Models.WorkFlow
{
    /// <summary>The filters of the workflow request reports (WorkFlowBaseController.GetFilterWfReport).</summary>
    public partial class RequestSearch
    {
        public int? srchCostCenterCode { get; set; }
        public DateTime? FromCreationDate { get; set; }
        public DateTime? ToCreationDate { get; set; }
        public DateTime? FromRequestDate { get; set; }
        public DateTime? ToRequestDate { get; set; }
        public string SrchSection { get; set; }
        public bool DeptPending { get; set; }
        public bool DeptRefused { get; set; }
        /// <summary>Requests of any employee, not only the current user's own and linked employees.</summary>
        public bool RequestNotForEmployee { get; set; }
    }
}
