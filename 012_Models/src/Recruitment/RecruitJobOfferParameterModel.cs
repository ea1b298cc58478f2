using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitJobOfferParameterModel
    {
        public int? JobOfferParameterCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? ParameterType { get; set; }
        public int? StepNumber { get; set; }
    }
}
