using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>
    /// A signer's row of a disclaimer request (table WF_DisclaimerRequestSignature): the clearance that follows an approved
    /// resignation (RequestTypeId 7, RequestCode the resignation request) or vacation (11, the vacation's unit number).
    /// </summary>
    public partial class DisclaimerRequestSignatureModel
    {
        public int DisclaimerRequestSignatureCode { get; set; }
        public int RequestCode { get; set; }
        public int RequestTypeId { get; set; }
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
        public List<RequestSignaturesFileModel> RequestSignaturesFiles { get; set; }
    }

    /// <summary>A disclaimer waiting for the signer: the signer's row with the request it clears.</summary>
    public partial class DisclaimerRequestModel
    {
        public int DisclaimerRequestSignatureCode { get; set; }
        public int RequestCode { get; set; }
        public int RequestTypeId { get; set; }
        public int StepNumber { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? RequestDate { get; set; }
        public DateTime? DisclaimerDate { get; set; }
    }

    /// <summary>A disclaimer signature saved by the signature screen, queued for the mails and push notices sent after the batch.</summary>
    public partial class DisclaimerSendMailThread
    {
        public ResignationRequestModel resignationRequestModel { get; set; }
        public CombinedVacationsRequestModel vacationRequestModel { get; set; }
        public DisclaimerRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public long NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }
}
