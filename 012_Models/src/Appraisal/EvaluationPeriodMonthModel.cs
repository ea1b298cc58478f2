using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EvaluationPeriodMonthModel
    {
        public int? EvaluationPeriodCode { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
    }
}
