using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    public partial class AppraisalElementPositionModel
    {
        public int? AppraisalElementPositionCode { get; set; }
        public int AppraisalElementCode { get; set; }
        public string PositionCode { get; set; }
        [NotMapped]
        public string PositionName { get; set; }
        [NotMapped]
        public string LevelName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }
}
