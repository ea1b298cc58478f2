using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A filter that report settings offer: its Arabic and English caption, the parameter name it fills,
    /// the lookup table its values come from and its category type.
    /// </summary>
    public class ParameterModel
    {
        public int? ParameterCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        [Required]
        public string ParameterName { get; set; }

        public string LookupTableName { get; set; }

        public int? CategoryType { get; set; }
    }
}
