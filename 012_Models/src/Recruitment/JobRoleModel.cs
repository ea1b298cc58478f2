using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobRoleModel
    {
        public int? JobRoleCode { get; set; }
    }
}
