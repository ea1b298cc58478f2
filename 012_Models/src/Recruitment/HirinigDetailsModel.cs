using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class HirinigDetailsModel
    {
        public int ApplyForJobCode { get; set; }
        public int CreatedBy { get; set; }
        public int ForeignerUserCode { get; set; }
        public DateTime? HirinigDate { get; set; }
        public string HirinigDateHijri { get; set; }
        public bool SentEmailIsHired { get; set; }
    }
}
