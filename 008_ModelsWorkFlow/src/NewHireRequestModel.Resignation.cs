using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class NewHireRequestModel
    {
        public byte DepartmentApproval { get; set; }
        public List<NewHireRequestSignatureModel> NewHireRequestSignatures { get; set; } = new List<NewHireRequestSignatureModel>();
    }

    /// <summary>A signer's row of a new-hire request (table WF_NewHireRequestSignature).</summary>
    public partial class NewHireRequestSignatureModel
    {
        public int NewHireRequestSignatureCode { get; set; }
        public int NewHireRequestCode { get; set; }
        public int StepNumber { get; set; }
        public int? UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public byte Approved { get; set; }
        public int Turn { get; set; }
        public bool? Closed { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
    }
}
