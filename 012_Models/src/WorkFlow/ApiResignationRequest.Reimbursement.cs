using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    public partial class ApiResignationRequestSignatureModel
    {
        public int ResignationRequestSignatureCode { get; set; }
        public int ResignationRequestCode { get; set; }
        public int StepNumber { get; set; }
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? UserCode { get; set; }
        public int Turn { get; set; }
    }

    public partial class ApiResignationRequestModel
    {
        public List<ApiResignationRequestSignatureModel> ResignationRequestSignatures { get; set; }
        public ApiTrackModel TrackCodeNavigation { get; set; }
        public string AttachementFilePath { get; set; }
    }

    /// <summary>A resignation request with its employee and request type, as the signer's screen shows it.</summary>
    public partial class ApiResignationRequestDetails
    {
        public ApiResignationRequestModel ResignationRequest { get; set; }
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public ApiRequestTypeModel RequestType { get; set; }
    }
}
