using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// An application module of the suite (personnel, payroll, workflow, ...) and its licence in this
    /// branch's database (the licence number is encrypted, as stored).
    /// </summary>
    public class AppModuleModel
    {
        public int AppModuleCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsLicensed { get; set; }

        public string LicenseNumber { get; set; }
    }
}
