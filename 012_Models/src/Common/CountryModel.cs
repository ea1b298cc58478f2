namespace Models.Common
{
    /// <summary>A country (table Country).</summary>
    public partial class CountryModel
    {
        public int? CountryCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string DisplayName { get; set; }
    }

    /// <summary>A city of a country (table City).</summary>
    public partial class CityModel
    {
        public int? CityCode { get; set; }
        public int? CountryCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string DisplayName { get; set; }
        public string CountryName { get; set; }
    }

    /// <summary>A condition or qualification of a category (table Condition).</summary>
    public partial class ConditionModel
    {
        public int? ConditionCode { get; set; }
        public int? ConditioncategoryCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string DisplayName { get; set; }
        public string ConditionCategoryName { get; set; }
    }

    /// <summary>The quick search of the city and condition lists: the text and the parent it filters by.</summary>
    public class CommonQuickSearchModel : Models.Base.QuickSearchModel
    {
        public int? SrchCountryCode { get; set; }
        public int? SrchConditioncategoryCode { get; set; }
    }
}
