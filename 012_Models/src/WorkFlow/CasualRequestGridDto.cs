namespace Models.WorkFlow
{
    /// <summary>Casual Request Grid Dto, as the workflow web API takes and returns it.</summary>
    public partial class CasualRequestGridDto
    {
        public int? CasualRequestCode { get; set; }
        public System.DateTime? EventDateFrom { get; set; }
        public System.DateTime? EventDateTo { get; set; }
        public string SectionCode { get; set; }
        public int? MainType { get; set; }
    }
}
