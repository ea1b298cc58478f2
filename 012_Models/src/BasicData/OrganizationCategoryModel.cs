using Models.Base;

namespace Models.BasicData
{
    /// <summary>A level (category) of the organization structure and the colours its nodes are drawn in.</summary>
    public partial class OrganizationCategoryModel
    {
        public int? OrganizationCategoryCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        public string CategoryFontColor { get; set; }
        public string CategoryBackgroundColor { get; set; }
        public int? CategoryFontSize { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
