using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class DepartmentAppraisalElementDetailModel
    {
        public int? DepartmentAppraisalElementCode { get; set; }
        public string SectionCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public string AppraisalElementName { get; set; }
        public int? ElementTypeCode { get; set; }
        public decimal? ElementWeight { get; set; }
        public bool IsSelected { get; set; }
    }
}
