namespace Models.WorkFlow
{
    public partial class EmployeeFingerAreaPointModel
    {
        /// <summary>The fingerprint area the employee is bound to (0: none, as the outside-area list shows them).</summary>
        public int? FingerAreaCode { get; set; }
    }
}
