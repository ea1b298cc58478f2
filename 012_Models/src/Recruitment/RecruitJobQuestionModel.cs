using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitJobQuestionModel
    {
        public int? RecruitJobQuestionCode { get; set; }
        public int? RecruitJobCode { get; set; }
        public decimal? QuestionGrade { get; set; }
        public bool IsMandatoryQuestion { get; set; }
    }
}
