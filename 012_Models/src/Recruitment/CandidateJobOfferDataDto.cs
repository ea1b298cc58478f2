using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class CandidateJobOfferDataDto
    {
        public string CandidateName { get; set; }
        public string RecruitJobName { get; set; }
    }
}
