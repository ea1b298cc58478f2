namespace Models.Common
{
    /// <summary>A variable formula a report uses (table ReportsFormula).</summary>
    public class ReportsFormulaModel
    {
        public int ReportCode { get; set; }
        public int ReportVariableFormulaCode { get; set; }
    }
}
