namespace Models.BasicData
{
    /// <summary>A religion as the basic-data API sends and takes it.</summary>
    public partial class ReligionModel
    {
        public int? ReligionCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
    }

    /// <summary>A guest as the basic-data API sends and takes it.</summary>
    public partial class GuestModel
    {
        public int? GuestCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        public int? Priority { get; set; }
    }

    /// <summary>An employee of the organization structure nodes a user may see, as the privilege screen lists them.</summary>
    public partial class OrgStructureUserEmployeeModel
    {
        public int? UserId { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string OrganizationStructureIdz { get; set; }
    }
}
