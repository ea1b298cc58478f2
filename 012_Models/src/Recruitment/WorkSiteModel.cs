using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class WorkSiteModel
    {
        public int? WorkSiteCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? CountryCode { get; set; }
        public int? LocationCode { get; set; }
    }
}
