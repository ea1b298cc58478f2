using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class QuestionTemplateSearchModel
    {
        public SSTArchitectureBase.Paging.PagingRequest PagingRequest { get; set; }
    }
}
