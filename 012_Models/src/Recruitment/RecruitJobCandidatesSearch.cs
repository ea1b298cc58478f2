using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitJobCandidatesSearch
    {
        public SSTArchitectureBase.Paging.PagingRequest PagingRequest { get; set; }
        public string StrUserCode { get; set; }
        public int? SrchForeignerUserCode { get; set; }
        public int? SrchRecruitJobCode { get; set; }
    }
}
