using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class PositionsAppraisalElementSrch
    {
        public int EvaluationTypeCode { get; set; }
        public int EvaluationPeriodCode { get; set; }
        public int? EmployeeIdNull { get; set; }
    }
}
