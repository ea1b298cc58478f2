namespace Models.WorkFlow
{
    public partial class EmployeeFingerAreaPointModel
    {
        /// <summary>The fingerprint area the employee is bound to (0: none, as the outside-area list shows them).</summary>
        public int? FingerAreaCode { get; set; }
        /// <summary>The check-in or log the row stands for (the projects' screens edit, check out and delete by it).</summary>
        public int? Id { get; set; }
        public string PositionCode { get; set; }
    }
}
