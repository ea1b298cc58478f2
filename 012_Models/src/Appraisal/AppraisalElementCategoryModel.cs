using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    public partial class AppraisalElementCategoryModel
    {
        public int? AppraisalElementCategoryCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public decimal? ElementWeight { get; set; }
        public int? SortNumber { get; set; }
        [NotMapped]
        public string AppraisalCategoryName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }
}
