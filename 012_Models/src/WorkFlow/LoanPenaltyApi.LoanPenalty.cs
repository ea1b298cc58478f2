using System;
using System.Collections.Generic;
using Models.Personal;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The penalty request's fields that its request and signature screens read and set.</summary>
    public partial class ApiPenaltyRequestModel
    {
        public int EmployeeCode { get; set; }
        public DateTime PenaltyDate { get; set; }
        public string PenaltyDateHijri { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public ApiTrackModel TrackCodeNavigation { get; set; }
        public bool TrackIsOrdered { get; set; }
        /// <summary>0 for a request, above 0 for a cancel request.</summary>
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool HaveAnyApproval { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        /// <summary>Set by the screen: the request can no longer be changed by this user.</summary>
        public bool CantEdit { get; set; }
        public List<ApiMasterRequestsFileModel> RequestsFiles { get; set; } = new List<ApiMasterRequestsFileModel>();
        public List<ApiPenaltyRequestSignatureModel> WFPenaltyRequestSignature { get; set; } = new List<ApiPenaltyRequestSignatureModel>();
        /// <summary>The discount the penalty comes to, and the discount check's message (signature screen).</summary>
        public decimal? AmountValue { get; set; }
        public string MessageCheckDiscount { get; set; }
    }

    public partial class ApiTrackModel
    {
        /// <summary>The employee may skip the main track (the track offered to users allowed to choose one).</summary>
        public bool AllowSkipMainTrack { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>One signature step of a penalty request.</summary>
    public partial class ApiPenaltyRequestSignatureModel
    {
        public int PenaltyRequestSignatureCode { get; set; }
        public int PenaltyRequestCode { get; set; }
        public int StepNumber { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply): 0 none yet.</summary>
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? UserCode { get; set; }
        public int Turn { get; set; }
        /// <summary>Signed from the index (several rows at once) rather than from the request's own page.</summary>
        public bool FromSaveIndex { get; set; }
    }

    /// <summary>A penalty request with the discount it comes to, for its signature screen.</summary>
    public partial class PenaltyRequestWithDiscountCust
    {
        public ApiPenaltyRequestModel PenaltyRequestNavigation { get; set; }
        public PenaltyAmount PenaltyAmountNavigation { get; set; }
        public EmployeeModel EmployeeInfo { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
    }

    /// <summary>The discount a penalty comes to, and whether the check passed.</summary>
    public partial class PenaltyAmount
    {
        public decimal? AmountValue { get; set; }
        public bool status { get; set; }
        public string Message { get; set; }
    }

    /// <summary>The loan request's fields that its request and signature screens read and set.</summary>
    public partial class LoanRequestApiModel
    {
        public int EmployeeId { get; set; }
        public int LoanTypeCode { get; set; }
        public int NumberOfInstallments { get; set; }
        public int PYear { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public ApiTrackModel TrackCodeNavigation { get; set; }
        public bool TrackIsOrdered { get; set; }
        /// <summary>0 for a request, above 0 for a cancel request.</summary>
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool HaveAnyApproval { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public bool CantEdit { get; set; }
        /// <summary>The screen is shown from a signature (read-only use).</summary>
        public bool DisplayFromSig { get; set; }
        public decimal TotalSalary { get; set; }
        public List<ApiMasterRequestsFileModel> RequestsFiles { get; set; } = new List<ApiMasterRequestsFileModel>();
        public List<LoanRequestSignatureApiModel> LoanRequestSignatures { get; set; } = new List<LoanRequestSignatureApiModel>();
    }

    /// <summary>One signature step of a loan request.</summary>
    public partial class LoanRequestSignatureApiModel
    {
        public int LoanRequestSignatureId { get; set; }
        public long LoanRequestId { get; set; }
        public int StepNumber { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply): 0 none yet.</summary>
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string RequestDateHijri { get; set; }
        public List<ApiMasterRequestsFileModel> RequestSignaturesFiles { get; set; } = new List<ApiMasterRequestsFileModel>();
    }

    /// <summary>What the loan signature screen needs: the request, its employee and the request type's comment rules.</summary>
    public partial class LoanRequestSignaturePrepareModel
    {
        public LoanRequestApiModel LoanRequest { get; set; }
        public EmployeeModel Employee { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        public List<ApiMasterRequestsFileModel> RequestSignaturesFiles { get; set; } = new List<ApiMasterRequestsFileModel>();
    }

    /// <summary>A card list of requests (the signature screens' card view): one dictionary a card, label to value.</summary>
    public partial class CardIndexModel
    {
        /// <summary>Bootstrap columns (of 12) a card takes.</summary>
        public int BootstrabColumnCardSize { get; set; }
        public bool IsShowDeleteButton { get; set; }
        public bool IsShowEditButton { get; set; }
        public List<Dictionary<string, string>> DataDictionary { get; set; } = new List<Dictionary<string, string>>();
    }

    /// <summary>Loan types the screens name in code (WF_LoanType codes).</summary>
    public enum LoanType
    {
        CanLoan = 38001,
        // The refundable loan type, whose request date is fixed unless its detail allows editing it.
        LoanRefundable = 50002
    }
}
