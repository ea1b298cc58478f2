using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class CandidatesUndeclaredPositionSearch
    {
        public SSTArchitectureBase.Paging.PagingRequest PagingRequest { get; set; }
        public string PositionCode { get; set; }
        public int? RecruitJobCode { get; set; }
        public int? RecruitEmployeeCode { get; set; }
    }
}
