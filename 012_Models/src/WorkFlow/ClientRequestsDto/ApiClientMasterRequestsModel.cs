using System.Collections.Generic;

namespace Models.WorkFlow.ClientRequestsDto
{
    /// <summary>A client master request as the workflow API gives it. Partial: screens add their fields in files of their own.</summary>
    public partial class ApiClientMasterRequestsModel
    {
        public int? MasterRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public int ToTrackCode { get; set; }
        public List<ApiClientMasterRequestsSignatureModel> WfMasterRequestsSignatures { get; set; } = new List<ApiClientMasterRequestsSignatureModel>();
    }

    /// <summary>One signature step of a client master request.</summary>
    public partial class ApiClientMasterRequestsSignatureModel
    {
        public int MasterRequestSignatureCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int StepNumber { get; set; }
    }
}

namespace Models.WorkFlow.ClientRequestsDto
{
    // The client request's own fields and factories, as the master request has them (ApiMasterRequestsModel.Core.cs).
    public partial class ApiClientMasterRequestsModel
    {
        public int RequestTypeCode { get; set; }
        /// <summary>0 for a request, else the kind of operation on the parent request (1: cancel).</summary>
        public byte MainType { get; set; }
        public int? ParentRequest { get; set; }
        public System.DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int CreatedBy { get; set; }
        public System.DateTime? CreatedDate { get; set; }
        public string CreatedDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public System.DateTime? ModifiedDate { get; set; }
        public string ModifiedDateHijri { get; set; }
        public bool HaveAnyApproval { get; set; }
        /// <summary>The branch the request is sent from.</summary>
        public int? FromBranchCode { get; set; }
        /// <summary>The section of the cancel operation's request.</summary>
        public string SectionCode { get; set; }
        public List<ApiDto.ApiMasterRequestsFileModel> WfMasterRequestsFiles { get; set; } = new List<ApiDto.ApiMasterRequestsFileModel>();
        public ClientTaskForceRequestModel TaskForceRequestNavigations { get; set; }
        public ClientTransferRequestModel TransferRequestNavigations { get; set; }

        /// <summary>A new request of the given employee, dated now, created by the user.</summary>
        public static ApiClientMasterRequestsModel CreateFactory(int userCode, int? employeeCode, System.DateTime requestDate, string requestDateHijri)
        {
            return new ApiClientMasterRequestsModel
            {
                EmployeeCode = employeeCode,
                RequestDate = requestDate,
                RequestDateHijri = requestDateHijri,
                CreatedBy = userCode,
                CreatedDate = requestDate,
                CreatedDateHijri = requestDateHijri
            };
        }

        /// <summary>Stamps the user and time of the edit.</summary>
        public void SetFactoryBeforeEdit(int userCode, System.DateTime modifiedDate, string modifiedDateHijri, Models.Base.Languages language)
        {
            ModifiedBy = userCode;
            ModifiedDate = modifiedDate;
            ModifiedDateHijri = modifiedDateHijri;
        }

        /// <summary>Makes this the cancel operation (MainType 1) of request <paramref name="requestId"/> of the given section.</summary>
        public void CreateFactoryForCancelRequest(int requestId, int userCode, System.DateTime requestDate, string requestDateHijri, string sectionCode)
        {
            ParentRequest = requestId;
            MainType = (byte)MainRequestType.CancelRequest;
            RequestDate = requestDate;
            RequestDateHijri = requestDateHijri;
            CreatedBy = userCode;
            CreatedDate = requestDate;
            CreatedDateHijri = requestDateHijri;
            SectionCode = sectionCode;
        }
    }

    /// <summary>The task force part of a client master request.</summary>
    public partial class ClientTaskForceRequestModel
    {
        public int MasterRequestCode { get; set; }
    }

    /// <summary>The transfer part of a client master request.</summary>
    public partial class ClientTransferRequestModel
    {
        public int MasterRequestCode { get; set; }
    }
}

namespace Models.WorkFlow.ClientRequestsDto
{
    // The signer's reply, as the master request's signature has it (ApiMasterRequestsModel.Core.cs).
    public partial class ApiClientMasterRequestsSignatureModel
    {
        /// <summary>0: no decision chosen.</summary>
        public byte Approved { get; set; }
        public int? UserId { get; set; }
        public System.DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public int RequestTypeCode { get; set; }

        public static ApiClientMasterRequestsSignatureModel CreateFactory(int signatureCode, int requestCode)
        {
            return new ApiClientMasterRequestsSignatureModel { MasterRequestSignatureCode = signatureCode, MasterRequestCode = requestCode };
        }

        /// <summary>Stamps the signer and time of the reply.</summary>
        public void SetFactorBeforeSaveSig(System.DateTime signatureDate, string signatureDateHijri, int userCode, int requestTypeCode)
        {
            SignatureDate = signatureDate;
            SignatureDateHijri = signatureDateHijri;
            UserId = userCode;
            RequestTypeCode = requestTypeCode;
        }
    }
}

namespace Models.WorkFlow.ClientRequestsDto
{
    public partial class ApiClientMasterRequestsModel
    {
        public TrackModel TrackCodeNavigation { get; set; }
        public Personal.EmployeeModel EmployeeCodeNavigation { get; set; }
    }
}
