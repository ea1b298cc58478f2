namespace Models.WorkFlow
{
    /// <summary>Back To Work Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class BackToWorkRequestGridModel
    {
        public long? MasterRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public System.DateTime? RequestDate { get; set; }
        public int? MainType { get; set; }
    }
}
