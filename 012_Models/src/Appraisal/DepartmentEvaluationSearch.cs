using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class DepartmentEvaluationSearch
    {
    }
}
