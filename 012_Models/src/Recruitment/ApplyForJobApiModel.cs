using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class ApplyForJobApiModel
    {
        public int? ApplyForJobCode { get; set; }
        public int? ForeignerUserCode { get; set; }
        public int? RecruitJobCode { get; set; }
        public string NotificationUrl { get; set; }
        public bool? IsHired { get; set; }
    }
}
