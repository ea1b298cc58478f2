using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    public partial class AppraisalElementSectionModel
    {
        public int? AppraisalElementSectionCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public string SectionCode { get; set; }
        public bool ForAllPosition { get; set; }
        [NotMapped]
        public string SectionName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }
}
