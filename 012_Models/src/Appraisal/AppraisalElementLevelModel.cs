using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    public partial class AppraisalElementLevelModel
    {
        public int? AppraisalElementLevelCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public int LevelCode { get; set; }
        public string DescriptionAr { get; set; }
        public string DescriptionEn { get; set; }
        [NotMapped]
        public string LevelName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }
}
