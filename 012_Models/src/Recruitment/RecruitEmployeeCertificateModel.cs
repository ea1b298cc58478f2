using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitEmployeeCertificateModel
    {
        public int? RecruitEmployeeCertificateCode { get; set; }
        public int RecruitEmployeeCode { get; set; }
        public string CertificateFilePath { get; set; }
    }
}
