namespace Models.WorkFlow
{
    /// <summary>Task Force Direction Model, as the workflow web API takes and returns it: a direction a business trip may take.</summary>
    public partial class TaskForceDirectionModel
    {
        public int? TaskForceDirectionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
