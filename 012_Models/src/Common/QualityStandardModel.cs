using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A quality standard of the Quality Standard screen, with its Arabic and English name.
    /// </summary>
    public class QualityStandardModel
    {
        public int? QualityStandardCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public string Description { get; set; }
    }
}
