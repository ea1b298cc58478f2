using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobOfferModel
    {
        public int? JobOfferCode { get; set; }
        public string CandidateName { get; set; }
        public string RecruitJobName { get; set; }
        public List<JobOfferDetailModel> JobOfferDetails { get; set; } = new List<JobOfferDetailModel>();
    }
}
