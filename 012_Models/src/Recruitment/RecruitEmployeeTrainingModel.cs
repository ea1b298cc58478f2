using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitEmployeeTrainingModel
    {
        public int? RecruitEmployeeTrainingCode { get; set; }
        public int RecruitEmployeeCode { get; set; }
        public string CertificateFilePath { get; set; }
    }
}
