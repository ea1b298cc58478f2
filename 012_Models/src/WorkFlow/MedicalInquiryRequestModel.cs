using System;

namespace Models.WorkFlow
{
    /// <summary>The medical inquiry part of a master request (ApiMasterRequestsModel.MedicalInquiryRequest), kept by the workflow web API.</summary>
    public partial class MedicalInquiryRequestModel
    {
        public int MasterRequestCode { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string FromDateHijri { get; set; }
        public string ToDateHijri { get; set; }
    }
}
