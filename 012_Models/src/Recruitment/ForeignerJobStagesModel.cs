using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class ForeignerJobStagesModel
    {
        // the foreigner's stage of a job: the job and the outside applicant the stages are read by, and the job's interview stage
        public int? RecruitJobCode { get; set; }
        public int? ForeignerUserCode { get; set; }
        public int? PersonalInterviewStageCode { get; set; }
    }
}
