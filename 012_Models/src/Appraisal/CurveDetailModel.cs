using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class CurveDetailModel
    {
        public int? CurveDetailCode { get; set; }
        public int? CurveCode { get; set; }
        public int AppraisallevelCode { get; set; }
    }
}
