namespace Models.Dashboard.Appraisal
{
    /// <summary>
    /// One row of the appraisal reports: an evaluated employee's result in one appraisal category of one
    /// evaluation (the employee, the category, the values and percentages reached against the target, the notes).
    /// </summary>
    public class EmployeeEvaluationCategoryReport
    {
        public int EmployeeEvaluationCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public string EvaluationTypeName { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeNameAr { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public int? EvaluatorCode { get; set; }
        public string EvaluatorName { get; set; }
        public int LocationCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public string AppraisalCategoryName { get; set; }
        public string AppraisalCategoryNameAr { get; set; }
        public double ActualValue { get; set; }
        public double TargetValue { get; set; }
        public double ActualPercentage { get; set; }
        public double TargetPercentage { get; set; }
        public double AppraisalGrade { get; set; }
        public double AvrageWeightGrade { get; set; }
        public double TotalActualPercentage { get; set; }
        public string Notes { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public byte[] ImageLogo { get; set; }
    }
}
