using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobRoleModel
    {
        public int? JobRoleCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
