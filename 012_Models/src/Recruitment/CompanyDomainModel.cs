using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class CompanyDomainModel
    {
        public int? CompanyDomainCode { get; set; }
    }
}
