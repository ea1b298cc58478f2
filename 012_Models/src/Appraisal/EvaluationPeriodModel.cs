using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EvaluationPeriodModel
    {
        public int? EvaluationPeriodCode { get; set; }
        public int? EvaluationTypeCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
        public DateTime? PeriodFromDate { get; set; }
        public DateTime? PeriodToDate { get; set; }
        public string PeriodFromDateHijri { get; set; }
        public string PeriodToDateHijri { get; set; }
        public bool? IsClosed { get; set; }
        public List<EvaluationPeriodMonthModel> EvaluationPeriodMonths { get; set; } = new List<EvaluationPeriodMonthModel>();
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
