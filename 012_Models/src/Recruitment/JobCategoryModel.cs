using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobCategoryModel
    {
        public int? JobCategoryCode { get; set; }
    }
}
