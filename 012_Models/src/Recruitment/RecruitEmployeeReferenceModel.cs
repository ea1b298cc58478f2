using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitEmployeeReferenceModel
    {
        public int? RecruitEmployeeReferenceCode { get; set; }
        public int RecruitEmployeeCode { get; set; }
        public string PhoneNumber { get; set; }
    }
}
