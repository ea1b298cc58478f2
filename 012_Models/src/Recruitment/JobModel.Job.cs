namespace Models.Recruitment
{
    /// <summary>The recruitment data of a position (the offered positions screen): its job category and job description file.</summary>
    public partial class JobModel
    {
        public int? JobCategoryCode { get; set; }
        public string JobDescriptionFileName { get; set; }
    }
}
