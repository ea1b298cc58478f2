using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisallevelEmployeeModel
    {
        public int? AppraisallevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Color { get; set; }
        public string Symbol { get; set; }
        public decimal? MinValuePercentage { get; set; }
        public decimal? MaxValuePercentage { get; set; }
        public bool HandleDifferenceRound { get; set; }
        public decimal? MaxEmployeePercentage { get; set; }
        public int MaxEmployeeCount { get; set; }
        public List<EmployeeCurveModel> Employee { get; set; }
    }
}
