using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobApplyingStageEvaluationModel
    {
        public int EvaluationInterviewStageCode { get; set; }
        public string ParameterValue { get; set; }
        public int? JobApplyingStageDetailCode { get; set; }
    }
}
