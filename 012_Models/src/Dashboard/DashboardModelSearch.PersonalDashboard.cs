namespace Models.Dashboard
{
    public partial class DashboardModelSearch
    {
        /// <summary>The self-service chart's choice of requests: pending, accepted, refused by the department (none chosen: all).</summary>
        public bool DeptPending { get; set; }
        public bool DeptAccepted { get; set; }
        public bool DeptRefused { get; set; }

        /// <summary>Only the user's employees' requests (false: the requests of the user's sections).</summary>
        public bool HaveEmployee { get; set; }
    }
}
