namespace Models.WorkFlow
{
    /// <summary>The replacement employees screen's row: an employee of a section, and whether it replaces ForEmployeeCode.</summary>
    public partial class ReplacementEmployeeModel
    {
        /// <summary>The employee whose replacements are being set.</summary>
        public int? ForEmployeeCode { get; set; }
        public string SectionCode { get; set; }
        /// <summary>Ticked: EmployeeCode is one of ForEmployeeCode's replacements.</summary>
        public bool IsSelected { get; set; }
    }
}
