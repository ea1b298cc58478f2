namespace Models.WorkFlow
{
    /// <summary>An employee set as the fixed replacement of another during vacations (table WF_ReplacementEmployee).</summary>
    public partial class ReplacementEmployeeModel
    {
        public int EmployeeCode { get; set; }
        public string Name { get; set; }
        public string English_Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
