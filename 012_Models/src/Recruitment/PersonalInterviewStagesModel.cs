using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class PersonalInterviewStagesModel
    {
        public int? PersonalInterviewStageCode { get; set; }
    }
}
