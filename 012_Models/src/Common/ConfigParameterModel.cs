using System;

namespace Models.Common
{
    /// <summary>A configuration parameter: its key, value, category and, for a request's settings, request type.</summary>
    public class ConfigParameterModel
    {
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
        public int ConfigCategoryCode { get; set; }
        public int? RequestTypeId { get; set; }
        /// <summary>The description in the repository's language.</summary>
        public string Description { get; set; }
        /// <summary>The group of ConfigLookup rows the value is chosen from, or null for a free value.</summary>
        public string ConfigLookupGroup { get; set; }
        public bool IsVisible { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
