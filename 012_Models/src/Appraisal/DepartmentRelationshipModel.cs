using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class DepartmentRelationshipModel
    {
        public string DepartmentCode { get; set; }
        public string RelatedDepartmentCode { get; set; }
        public List<SectionRelationshipModel> SectionRelationships { get; set; }
        public int? DepartmentRelationshipCode { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
    }
}
