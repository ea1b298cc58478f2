using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>
    /// A penalty request (table WF_PenaltyRequest): the employee, the penalty of the penalties list (PenaltyCode, column
    /// PenaltyTypeCode) and its repeat (PenaltyRepeat, column RepeatNumber), the discount by days or by value, the track and the state.
    /// </summary>
    public partial class PenaltyRequestModel
    {
        public int? PenaltyRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public byte? PenaltyCode { get; set; }
        public string PenaltyName { get; set; }
        public int? PenaltyRepeat { get; set; }
        public DateTime PenaltyDate { get; set; }
        public string PenaltyDateHijri { get; set; }
        public decimal? DiscountByDay { get; set; }
        public decimal? DiscountByValue { get; set; }
        public string Notes { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool? Closed { get; set; }
        public int? CancelRequestNumber { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        /// <summary>True once a signer has replied (read with the request, not a column).</summary>
        public bool HaveAnyApproval { get; set; }
        /// <summary>Set on a request the user may only look at.</summary>
        public bool CantEdit { get; set; }
        /// <summary>The amount the discount comes to and the discount check's message (signature form).</summary>
        public double AmountValue { get; set; }
        public string MessageCheckDiscount { get; set; }
        public List<RequestsFileModel> RequestsFiles { get; set; }
        public List<PenaltyRequestSignatureModel> PenaltyRequestSignatures { get; set; } = new List<PenaltyRequestSignatureModel>();
    }
}
