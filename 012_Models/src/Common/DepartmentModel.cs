namespace Models.Common
{
    /// <summary>A department of a division (table Department).</summary>
    public partial class DepartmentModel
    {
        public string DepartmentCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DivisionCode { get; set; }
    }
}
