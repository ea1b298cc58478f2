using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A fingerprint request (table WF_FingerPrintRequest), as the fingerprint request and signature screens read and save it.</summary>
    public partial class FingerPrintRequestModel
    {
        public long? FingerPrintRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public int? FingerPrintTypeCode { get; set; }
        public string FingerPrintTypeName { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        /// <summary>The time of the missed fingerprint.</summary>
        public TimeSpan RequestTime { get; set; }
        public string Reason { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        /// <summary>0 for a request, RequestMainTypes.Canceled for a cancel request (CancelRequestNumber names the request it cancels).</summary>
        public byte MainType { get; set; }
        public long? CancelRequestNumber { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte RequesStatus { get; set; }
        public bool Closed { get; set; }
        public string FileName { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        /// <summary>The signature row of the current user (signature list).</summary>
        public int FingerPrintRequestSignatureId { get; set; }
        public List<FingerPrintRequestSignatureModel> FingerPrintRequestSignatures { get; set; } = new List<FingerPrintRequestSignatureModel>();

        /// <summary>The time as the mails show it (HH:mm).</summary>
        public string RequestTimeFormatted => RequestTime.ToString(@"hh\:mm");
    }

    /// <summary>One signature step of a fingerprint request (table WF_FingerPrintRequestSignature). Turn: 0 the signer's turn, 1 acted on, 2 not yet.</summary>
    public partial class FingerPrintRequestSignatureModel
    {
        public int FingerPrintRequestSignatureId { get; set; }
        public long FingerPrintRequestId { get; set; }
        public int StepNumber { get; set; }
        public int UserId { get; set; }
        public int? UserTypeCode { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int Turn { get; set; }
    }

    public partial class FingerPrintTypeModel
    {
        /// <summary>How many requests of the type an employee may make in a payroll period and in a day.</summary>
        public int? RequestMaxNumberInMonth { get; set; }
        public int? RequestMaxNumberPeDay { get; set; }
    }

    /// <summary>What the signature screen hands to its mail thread for one saved signature.</summary>
    public partial class FingerPrintSendMailThread
    {
        public FingerPrintRequestModel FingerPrintRequest { get; set; }
        public FingerPrintRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public long NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }
}
