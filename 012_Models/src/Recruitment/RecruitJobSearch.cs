using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitJobSearch
    {
        public SSTArchitectureBase.Paging.PagingRequest PagingRequest { get; set; }
    }
}
