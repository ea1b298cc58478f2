using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class EndorsementModel
    {
        public int? EndorsementCode { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? CreatedBy { get; set; }
    }
}
