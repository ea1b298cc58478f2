namespace Models.Dashboard
{
    /// <summary>
    /// The filter of a dashboard's chart or list. Partial: the members the academic requests chart reads are here; other
    /// dashboards add theirs in a file of their own.
    /// </summary>
    public partial class DashboardModelSearch
    {
        /// <summary>The request type shown, all academic request types when null.</summary>
        public int? RequestTypeId { get; set; }

        /// <summary>The sections, comma separated.</summary>
        public string SectionCodes { get; set; }

        /// <summary>The employees the user may see, comma separated.</summary>
        public string EmployeeCodes { get; set; }

        public int UserCode { get; set; }
    }
}
