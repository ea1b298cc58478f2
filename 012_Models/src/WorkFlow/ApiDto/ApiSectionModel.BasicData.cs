namespace Models.WorkFlow.ApiDto
{
    public partial class ApiSectionModel
    {
        /// <summary>The section's code and its name in the user's language (the section drop-downs of the API screens).</summary>
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public string DepartmentCode { get; set; }
    }
}
