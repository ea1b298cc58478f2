using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitJobStagesModel
    {
        public int? PersonalInterviewStageCode { get; set; }
    }
}
