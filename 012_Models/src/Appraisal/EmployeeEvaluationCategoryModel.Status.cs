using System;

namespace Models.Appraisal
{
    /// <summary>Who last changed the category's target (a department's own evaluation).</summary>
    public partial class EmployeeEvaluationCategoryModel
    {
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
