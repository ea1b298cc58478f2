using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisalElementGroupModel
    {
        public int? AppraisalElementGroupCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string DisplayName { get; set; }
    }
}
