using Models.Base;

namespace Models.BasicData
{
    /// <summary>A group of the organization structure (the chart can be drawn per group).</summary>
    public partial class OrganizationGroupModel
    {
        public int? OrganizationGroupCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
