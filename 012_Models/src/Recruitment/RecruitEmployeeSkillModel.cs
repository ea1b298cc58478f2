using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitEmployeeSkillModel
    {
        public int? RecruitEmployeeSkillCode { get; set; }
        public int RecruitEmployeeCode { get; set; }
        public int? SkillTypeCode { get; set; }
        public int? SkillLevelCode { get; set; }
    }
}
