using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitJobCandidatesModel
    {
        public string NotificationUrl { get; set; }
    }
}
