using System;

namespace Models.WorkFlow
{
    /// <summary>What the time permission request screen adds to a request.</summary>
    public partial class PermissionRequestModel
    {
        /// <summary>The employees a request is filed for at once (comma-separated codes); empty for one employee.</summary>
        public string EmployeeCodes { get; set; }
        public string TrackName { get; set; }
        public string AttachementFilePath { get; set; }
        /// <summary>The request that this one cancels.</summary>
        public long? CancelRequestNumber { get; set; }
        /// <summary>Cancelled by a later request.</summary>
        public bool Closed { get; set; }
        /// <summary>A signer has already replied.</summary>
        public bool HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        public int LastChangeBy { get; set; }
        public DateTime ChangeDate { get; set; }
    }

    public partial class PermissionRequestSignatureModel
    {
        public int? UserTypeCode { get; set; }
    }
}
