using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisalElementModel
    {
        public bool IsElementForManager { get; set; }
        public int? AppraisalElementCode { get; set; }
    }
}
