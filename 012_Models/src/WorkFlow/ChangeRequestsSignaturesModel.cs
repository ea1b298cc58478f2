using System;
using Models.Logging;

namespace Models.WorkFlow
{
    /// <summary>A signature row of a request of any type, as the signature management screen lists it and hands it to
    /// another signatory (or back to pending). Partial.</summary>
    public partial class ChangeRequestsSignaturesModel : IAuditModel
    {
        public int RequestTypeCode { get; set; }
        /// <summary>The key of the signature row in its request type's signature table.</summary>
        public long RequestSignatureCode { get; set; }
        public long RequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int? UserCode { get; set; }
        public string UserName { get; set; }
        public int? StepNumber { get; set; }
        public bool? Turn { get; set; }
        public byte? Approved { get; set; }
        public DateTime? RequestDate { get; set; }
    }
}
