using System;
using System.Collections.Generic;
using Models.Base;
using Models.Personal;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The master request's own fields (creator, dates, type, state) and the factories the request screens use.</summary>
    public partial class ApiMasterRequestsModel
    {
        public int RequestTypeCode { get; set; }
        /// <summary>0 for a request, else the kind of operation on the parent request (cancel, ...).</summary>
        public byte MainType { get; set; }
        public int? ParentRequest { get; set; }
        public ApiMasterRequestsModel ParentRequestNavigation { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string CreatedDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string ModifiedDateHijri { get; set; }
        public bool HaveAnyApproval { get; set; }
        /// <summary>1 once the last signature of the track is given.</summary>
        public byte? DepartmentApproval { get; set; }
        public string TrackName { get; set; }
        public TrackModel TrackCodeNavigation { get; set; }
        public List<ApiMasterRequestsFileModel> WfMasterRequestsFiles { get; set; } = new List<ApiMasterRequestsFileModel>();

        /// <summary>A new request of the given employee, dated now, created by the user.</summary>
        public static ApiMasterRequestsModel CreateFactory(int userCode, int? employeeCode, DateTime requestDate, string requestDateHijri)
        {
            return new ApiMasterRequestsModel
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
        public void SetFactoryBeforeEdit(int userCode, DateTime modifiedDate, string modifiedDateHijri, Languages language)
        {
            ModifiedBy = userCode;
            ModifiedDate = modifiedDate;
            ModifiedDateHijri = modifiedDateHijri;
        }

        /// <summary>Makes this the cancel operation (MainType 1) of request <paramref name="requestId"/>.</summary>
        public void CreateFactoryForCancelRequest(int requestId, int userCode, DateTime requestDate, string requestDateHijri)
        {
            ParentRequest = requestId;
            MainType = (byte)MainRequestType.CancelRequest;
            RequestDate = requestDate;
            RequestDateHijri = requestDateHijri;
            CreatedBy = userCode;
            CreatedDate = requestDate;
            CreatedDateHijri = requestDateHijri;
        }
    }

    /// <summary>A file attached to a request.</summary>
    public partial class ApiMasterRequestsFileModel
    {
        public int? MasterRequestFileCode { get; set; }
        public int? MasterRequestCode { get; set; }
        public string FileName { get; set; }
    }

    public partial class ApiMasterRequestsSignatureModel
    {
        /// <summary>The signer's reply: 0 none yet, else the reply code.</summary>
        public byte Approved { get; set; }
        public int? UserId { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public int RequestTypeCode { get; set; }

        public static ApiMasterRequestsSignatureModel CreateFactory(int signatureCode, int requestCode)
        {
            return new ApiMasterRequestsSignatureModel { MasterRequestSignatureCode = signatureCode, MasterRequestCode = requestCode };
        }

        /// <summary>Stamps the signer and time of the reply.</summary>
        public void SetFactorBeforeSaveSig(DateTime signatureDate, string signatureDateHijri, int userCode, int requestTypeCode)
        {
            SignatureDate = signatureDate;
            SignatureDateHijri = signatureDateHijri;
            UserId = userCode;
            RequestTypeCode = requestTypeCode;
        }
    }

    public partial class MasterRequestPostResponseModel
    {
        public int? MasterRequestCode { get; set; }
        /// <summary>The employees to be told of the saved request.</summary>
        public List<EmployeeModel> lstMailAddresses { get; set; } = new List<EmployeeModel>();
    }
}
