using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class DepartmentEvaluationSearch
    {
        public int? SrchEvaluationTypeCode { get; set; }
        public int? SrchEvaluationPeriod { get; set; }
        public string SrchDepartmentCode { get; set; }
        public string SrchSectionCode { get; set; }
        public string SrchPositionCode { get; set; }
    }
}
