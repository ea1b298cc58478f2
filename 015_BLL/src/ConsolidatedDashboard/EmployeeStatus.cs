namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// The employee status the consolidated statistics filter by (the employees-status screen names it; no member is
    /// called yet).
    /// </summary>
    public enum EmployeeStatus
    {
    }
}
