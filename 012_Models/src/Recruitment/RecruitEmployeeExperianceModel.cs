using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitEmployeeExperianceModel
    {
        public int? RecruitEmployeeExperianceCode { get; set; }
        public int RecruitEmployeeCode { get; set; }
        public int? JobCode { get; set; }
        public int? CompanyDomainCode { get; set; }
        public int? CompanySizeCode { get; set; }
    }
}
