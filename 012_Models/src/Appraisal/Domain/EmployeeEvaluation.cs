namespace Domain.Appraisal.DomainModels
{
    /// <summary>An employee's evaluation as the evaluation status screen posts it for the calculation.</summary>
    public class EmployeeEvaluation
    {
        public int EmployeeEvaluationCode { get; set; }
        public bool BlockEvaluate { get; set; }
    }
}
