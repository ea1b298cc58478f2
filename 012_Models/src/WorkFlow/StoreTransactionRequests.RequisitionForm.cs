using System;

namespace Models.WorkFlow
{
    /// <summary>The requisition form request members of a master request.</summary>
    public partial class MasterRequestsModel
    {
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public string TrackName { get; set; }
        /// <summary>The request may no longer be changed (signed already, a cancel request, or another user's).</summary>
        public bool CantEdit { get; set; }
        /// <summary>A signatory has replied to the request.</summary>
        public bool HaveAnyApproval { get; set; }
        /// <summary>The request a cancel request cancels (its ParentRequestCode).</summary>
        public int? CancelRequestNumber { get; set; }
        public bool Canceled { get; set; }
    }

    public partial class StoreTransactionRequestsDetailsModel
    {
        public int MasterRequestCode { get; set; }
        public string ItemNumber { get; set; }
    }

    /// <summary>A master request's MainType: 0 a request, more than 0 a request that acts on its ParentRequestCode.</summary>
    public enum RequestMainTypes : byte
    {
        Request = 0,
        Cancel = 1,
        Canceled = Cancel
    }

    /// <summary>A master request's DepartmentApproval: 0 while open, 1 approved, 2 refused.</summary>
    public enum RequestDepartmentApproval : byte
    {
        NotApproved = 0,
        Waiting = 0,
        Approved = 1,
        Refused = 2
    }
}
