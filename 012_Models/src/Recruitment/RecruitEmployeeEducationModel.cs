using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitEmployeeEducationModel
    {
        public int? RecruitEmployeeEducationCode { get; set; }
        public int RecruitEmployeeCode { get; set; }
        public bool TillNow { get; set; }
        public DateTime? GraduationDate { get; set; }
        public string CertificateFilePath { get; set; }
    }
}
