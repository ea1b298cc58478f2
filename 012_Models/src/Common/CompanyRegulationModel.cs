using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>A regulation of the company: its title and the file kept in the branch's company regulation folder (table CompanyRegulation).</summary>
    public class CompanyRegulationModel
    {
        public int? CompanyRegulationCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        /// <summary>The file's name in the folder.</summary>
        [Required]
        public string FilePath { get; set; }

        public string DisplayName { get; set; }

        public int CreatedBy { get; set; }

        public DateTime CreationDate { get; set; }
    }
}
