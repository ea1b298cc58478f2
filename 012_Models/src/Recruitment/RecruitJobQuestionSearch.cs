using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitJobQuestionSearch
    {
        public SSTArchitectureBase.Paging.PagingRequest PagingRequest { get; set; }
        public int? QuestionTypeCode { get; set; }
        public int? RecruitJobCode { get; set; }
    }
}
