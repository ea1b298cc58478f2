namespace Models.WorkFlow
{
    /// <summary>Task Force Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class TaskForceRequestOutPutGridModel
    {
        public long? MasterRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public System.DateTime? RequestDate { get; set; }
        public int? MainType { get; set; }
        /// <summary>The business trip asked for: where to and when.</summary>
        public TaskForceRequestModel TaskForceRequestNavigations { get; set; }
    }
}
