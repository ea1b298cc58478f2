using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>A category of configuration parameters with its visible parameters.</summary>
    public class ConfigCategoryModel
    {
        public int ConfigCategoryCode { get; set; }
        public string Name { get; set; }
        public List<ConfigParameterModel> ConfigParameters { get; set; } = new List<ConfigParameterModel>();
    }
}
