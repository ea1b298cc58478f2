using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EmployeeCurveModel
    {
        public string Values { get; set; }
        public string Text { get; set; }
    }
}
