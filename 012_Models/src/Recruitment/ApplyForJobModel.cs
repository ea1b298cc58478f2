using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class ApplyForJobModel
    {
        public int? EvaluationStatus { get; set; }
        public bool? HaveOffers { get; set; }
    }
}
