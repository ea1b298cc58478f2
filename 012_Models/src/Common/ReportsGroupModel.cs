using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A group that the reports are listed under, with its Arabic and English name.
    /// </summary>
    public class ReportsGroupModel
    {
        public int? ReportGroupCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public string DisplayName { get; set; }
    }
}
