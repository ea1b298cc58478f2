using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class EvaluationInterviewStageModel
    {
        public int? EvaluationInterviewStageCode { get; set; }
        public int PersonalInterviewStageCode { get; set; }
        public int EvaluationParameterCode { get; set; }
    }
}
