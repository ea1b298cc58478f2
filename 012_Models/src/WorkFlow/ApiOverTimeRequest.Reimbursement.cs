using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    public partial class ApiOverTimeRequestModel
    {
        public int? EmployeeId { get; set; }
        public string FileName { get; set; }
        public List<OverTimeRequestSignatureModel> WfOverTimeRequestSignatures { get; set; }
        public List<OverTimeRequestDetailsModel> OverTimeRequestDetails { get; set; }
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public ApiRequestTypeModel RequestTypeCodeNavigation { get; set; }
    }

    public partial class ApiOverTimeRequestSignatureModel
    {
        public int OverTimeRequestSignatureId { get; set; }
        public long OverTimeRequestId { get; set; }
        public string RequestFileName { get; set; }
        public int? EmployeeCode { get; set; }
        public int StepNumber { get; set; }
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? UserId { get; set; }
        public int Turn { get; set; }
    }
}
