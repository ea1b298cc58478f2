using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class SearchSortingJobOfferParameterGroup
    {
        public SSTArchitectureBase.Paging.PagingRequest PagingRequest { get; set; }
        public int? jobOfferParameterGroupCode { get; set; }
    }
}
