using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>
    /// A signer's row of a disclaimer request (the clearance after a resignation or a vacation), with the request it
    /// clears (ResignationRequestNavigation or VacationRequestNavigation), as the disclaimer signature screen reads and sends it.
    /// </summary>
    public partial class ApiDisclaimerRequestSignatureModel
    {
        public int DisclaimerRequestSignatureCode { get; set; }
        public int? RequestCode { get; set; }
        public int RequestTypeId { get; set; }
        public int StepNumber { get; set; }
        public bool TrackIsOrdered { get; set; }
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? UserCode { get; set; }
        public int Turn { get; set; }
        public DateTime? DisclaimerDate { get; set; }
        /// <summary>False when the disclaimer date has not come yet, so the signer may not sign.</summary>
        public bool IsVaildDisclaimerDate { get; set; }
        public List<RequestSignaturesFileModel> RequestSignaturesFiles { get; set; }
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public RequestTypeModel RequestType { get; set; }
        public ApiResignationRequestModel ResignationRequestNavigation { get; set; }
        public CombinedVacationsRequestModel VacationRequestNavigation { get; set; }
    }

    public partial class RequestSignaturesFileModel
    {
        /// <summary>The file's content (base 64) sent to the API.</summary>
        public string Filebase64 { get; set; }
    }
}
