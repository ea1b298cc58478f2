using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisalCategoryModel
    {
        public int MinPerformanceIndicatorElements { get; set; }
        public int MinCompetencyElements { get; set; }
        public int? AppraisalCategoryCode { get; set; }
        public List<AppraisalCategoryTypeModel> AppraisalCategoryTypes { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string DisplayName { get; set; }
        public bool? IsCalculated { get; set; }
        public bool? IsForManager { get; set; }
    }
}
