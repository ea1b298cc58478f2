using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisallevelModel
    {
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool CanUpdate { get; set; }
        public int? AppraisallevelCode { get; set; }
        public decimal? MinValuePercentage { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public decimal? MaxValuePercentage { get; set; }
        public decimal? MaxEmployeePercentage { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string DisplayName { get; set; }
        public decimal? IncentivePercentage { get; set; }
        public decimal? IncreasePercentage { get; set; }
        public string Color { get; set; }
        public string Symbol { get; set; }
        public bool HandleDifferenceRound { get; set; }
    }
}
