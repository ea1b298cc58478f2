using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisalCategoryDepartmentModel
    {
        public int? AppraisalCategoryDepartmentCode { get; set; }
        public string DepartmentCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public string AppraisalCategoryName { get; set; }
        public decimal? Percentage { get; set; }
        public bool IsSelected { get; set; }
    }
}
