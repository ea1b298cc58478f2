using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class EvaluationParameterModel
    {
        public int? EvaluationParameterCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
        public int? ParameterTypeCode { get; set; }
        public int? EvaluationInterviewStageCode { get; set; }
    }
}
