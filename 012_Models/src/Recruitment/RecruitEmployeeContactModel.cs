using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitEmployeeContactModel
    {
        public int? RecruitEmployeeContactCode { get; set; }
        public int RecruitEmployeeCode { get; set; }
        public int? ContactTypeCode { get; set; }
        public string ContactTypeName { get; set; }
        public string ContactValue { get; set; }
        public bool IsDefault { get; set; }
    }
}
