using System;

namespace Models.WorkFlow
{
    public partial class NewEmployeesRequestSignatureModel
    {
        public int NewEmployeesRequestSignatureCode { get; set; }
        public int NewEmployeesRequestCode { get; set; }
        public int StepNumber { get; set; }
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? UserCode { get; set; }
        public int Turn { get; set; }
        public int RequestTypeCode { get; set; }

        /// <summary>Stamps the signer and time of the reply.</summary>
        public void SetFactorBeforeSaveSig(DateTime signatureDate, string signatureDateHijri, int userCode, int requestTypeCode)
        {
            SignatureDate = signatureDate;
            SignatureDateHijri = signatureDateHijri;
            UserCode = userCode;
            RequestTypeCode = requestTypeCode;
        }
    }

    public partial class NewEmployeesRequestModel
    {
        public ApiDto.ApiTrackModel TrackCodeNavigation { get; set; }
    }
}
