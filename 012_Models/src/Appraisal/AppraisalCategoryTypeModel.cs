using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisalCategoryTypeModel
    {
        public int? AppraisalCategoryTypeCode { get; set; }
        public int? AppraisalCategoryCode { get; set; }
        public int CategoryTypeCode { get; set; }
    }
}
