using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// An employee put forward by a section in a candidacy setup, with the marks given for each quality.
    /// </summary>
    public class EmployeeCandidacyModel
    {
        public int? EmployeeCandidacyID { get; set; }

        [Required]
        public int CandidacySetupCode { get; set; }

        public int CandidacyTypeCode { get; set; }

        public bool CandidacySetupExpired { get; set; }

        [Required]
        public string SectionCode { get; set; }

        public string SectionName { get; set; }

        [Required]
        public string EmpCode { get; set; }

        public string EmployeeName { get; set; }

        public string Notes { get; set; }

        public DateTime CandidacyDate { get; set; }

        public List<EmployeeCandidacyQualityModel> CandidacyQualities { get; set; } = new List<EmployeeCandidacyQualityModel>();
    }
}
