using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A screen label the customer may rename (e.g. what a "section" or "level" is called), by key, in
    /// English and Arabic.
    /// </summary>
    public class LabelsNameModel
    {
        public string LabelKey { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }
    }
}
