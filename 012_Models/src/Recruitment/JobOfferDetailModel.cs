using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobOfferDetailModel
    {
        public int? JobOfferParameterCode { get; set; }
        public int? OrderNo { get; set; }
        public int? ParameterType { get; set; }
        public string ParameterName { get; set; }
        public string ParameterValue { get; set; }
        public string ParameterValue2 { get; set; }
    }
}
