using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The resignation request's own fields and flags, as the resignation request screen reads and sends them.</summary>
    public partial class ApiResignationRequestModel
    {
        public int EmployeeCode { get; set; }
        public DateTime ResignationDate { get; set; }
        public string ResignationDateHijri { get; set; }
        public DateTime? PostingDate { get; set; }
        public string PostingDateHijri { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public int DisclaimerTrackCode { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte DisclaimerDepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool HaveAnyApproval { get; set; }
        /// <summary>Set on a request the user may only look at (signed already, a cancel request, or another user's).</summary>
        public bool CantEdit { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        /// <summary>The attachment (base 64) sent to the API.</summary>
        public string Filebase64 { get; set; }
        public List<RequestSignaturesFileModel> DisclaimerRequestSignatureFils { get; set; }
    }
}
