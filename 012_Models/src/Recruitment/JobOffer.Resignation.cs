using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    /// <summary>A job offer to a candidate (table Rec_JobOffer), as the job-offer signature screen builds, mails and cancels it.</summary>
    public partial class JobOfferModel
    {
        public int ForeignerUserCode { get; set; }
        public int RecruitJobCode { get; set; }
        public int? SerialNumber { get; set; }
        public byte? OfferStatus { get; set; }
        public string CandidateEmail { get; set; }
        public string EmailSubject { get; set; }
        public string EmailContent { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
    }

    public partial class JobOfferDetailModel
    {
        public int? JobOfferCode { get; set; }
        public string ParameterNameAr { get; set; }
        public string ParameterValueEn { get; set; }
    }

    public partial class RecruitJobModel
    {
        public string PositionCode { get; set; }
        public int? GeneralTypeCode { get; set; }
        public int? JobTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>
    /// Where a job offer stands (Rec_JobOffer.OfferStatus). The first commit numbers none of them; the screen casts them to byte,
    /// so they are numbered from 1 in the order an offer goes through.
    /// </summary>
    public enum JobOfferStatus : byte
    {
        Published = 1,
        Signed = 2,
        Refused = 3,
        CandidateRefuse = 4
    }

    /// <summary>The kind of a job-offer parameter's value (RecruitJobOfferParameter.ParameterType).</summary>
    public enum JobOfferParametersField
    {
        Money = 39021,
        TextArabic = 39022
    }
}
