namespace Models.Common
{
    /// <summary>A variable formula of the reports (table ReportVariableFormula): the key of the formula field it fills.</summary>
    public class ReportVariableFormulaModel
    {
        public int ReportVariableFormulaCode { get; set; }
        public string FormulaKey { get; set; }
    }
}
