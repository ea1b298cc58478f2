using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisalElementSearch : Models.Base.QuickSearchModel
    {
        public int? UserCode { get; set; }
        public List<int> UserEmployees { get; set; }
    }
}
