using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class QuestionTemplateModel
    {
        public int? QuestionTemplateCode { get; set; }
        public int? QuestionTypeCode { get; set; }
        public int? SystemMenuCode { get; set; }
        public decimal? QuestionGrade { get; set; }
        public bool IsMandatoryQuestion { get; set; }
    }
}
