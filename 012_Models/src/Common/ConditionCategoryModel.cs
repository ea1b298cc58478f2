namespace Models.Common
{
    /// <summary>A category of the conditions and qualifications a position asks for (table ConditionCategory).</summary>
    public class ConditionCategoryModel
    {
        public int? ConditioncategoryCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string DisplayName { get; set; }
    }
}
