using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class EvaluationParameterModel
    {
        public int? EvaluationParameterCode { get; set; }
    }
}
