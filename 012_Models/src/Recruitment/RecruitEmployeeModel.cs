using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitEmployeeModel
    {
        public int RecruitEmployeeCode { get; set; }
        public int? ForeignerUserCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string PersonalPhoto { get; set; }
        public int? CountryCode { get; set; }
        public string CVFilePath { get; set; }
    }
}
