using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EvaluationItemCommentModel
    {
        public int? EvaluationItemCommentCode { get; set; }
        public int EmployeeEvaluationCategoryCode { get; set; }
        public int? EvaluatorCode { get; set; }
        public string EvaluatorName { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string DepartmentCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public string AppraisalCategoryName { get; set; }
        public string Comment { get; set; }
        public DateTime? CommentDate { get; set; }
        public bool IsShowForEmployee { get; set; }
    }
}
