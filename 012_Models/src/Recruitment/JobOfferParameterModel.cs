using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobOfferParameterModel
    {
        public int? JobOfferParameterCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
    }
}
