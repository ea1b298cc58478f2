using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>
    /// A resignation request (table WF_ResignationRequest): the employee, the resignation and posting dates, the tracks of the
    /// resignation and of the disclaimer that follows it, and its state. The class is partial: a screen adds what it needs.
    /// </summary>
    public partial class ResignationRequestModel
    {
        public int? ResignationRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public DateTime ResignationDate { get; set; }
        public string ResignationDateHijri { get; set; }
        public DateTime? PostingDate { get; set; }
        public string PostingDateHijri { get; set; }
        public DateTime? DisclaimerDate { get; set; }
        public int? ResignationReasonCode { get; set; }
        public string Notes { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public bool TrackIsOrdered { get; set; }
        public int? DisclaimerTrackCode { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte? DisclaimerDepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool? Closed { get; set; }
        public int? CancelRequestNumber { get; set; }
        public string AttachementFilePath { get; set; }
        /// <summary>True once a signer has replied (read with the request, not a column).</summary>
        public bool HaveAnyApproval { get; set; }
        /// <summary>Set on a request the user may only look at.</summary>
        public bool CantEdit { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public List<ResignationRequestSignatureModel> ResignationRequestSignatures { get; set; } = new List<ResignationRequestSignatureModel>();
    }

    /// <summary>A signer's row of a resignation request (table WF_ResignationRequestSignature).</summary>
    public partial class ResignationRequestSignatureModel
    {
        public int ResignationRequestSignatureCode { get; set; }
        public int ResignationRequestCode { get; set; }
        public int StepNumber { get; set; }
        public int UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public byte Approved { get; set; }
        public byte Turn { get; set; }
        public bool? Closed { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
    }

    /// <summary>A resignation signature saved by the signature screen, queued for the mails and push notices sent after the batch
    /// (with the disclaimer's first signers when the approval opened the disclaimer).</summary>
    public partial class ResignationSendMailThread
    {
        public ResignationRequestModel ResignationRequest { get; set; }
        public ResignationRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public int NextSignId { get; set; }
        public int StepNumber { get; set; }
        public List<Personal.EmployeeModel> DisclaimerMailingList { get; set; } = new List<Personal.EmployeeModel>();
        public List<int> UserIdzForDisclaimer { get; set; } = new List<int>();
        public string SignatureLink { get; set; }
        public string DisclaimerSignatureLink { get; set; }
    }
}
