namespace Models.Common
{
    /// <summary>A section of a department (table Section), with its manager.</summary>
    public class SectionModel
    {
        public string SectionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DepartmentCode { get; set; }
        public string DivisionCode { get; set; }
        public byte? LocationCode { get; set; }
        public int? ManagerCode { get; set; }
    }
}
