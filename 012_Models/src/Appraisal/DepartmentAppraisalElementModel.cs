using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class DepartmentAppraisalElementModel
    {
        public int? Year { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public List<string> SectionCodesList { get; set; }
        public List<DepartmentAppraisalElementDetailModel> DepartmentAppraisalElementDetails { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
    }
}
