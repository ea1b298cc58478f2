namespace Models.Personal
{
    public partial class EmployeeModel
    {
        public string HiringDateString => HiringDate?.ToString("yyyy-MM-dd");
        public string SectionNameEn { get; set; }
    }
}
