using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobModel
    {
        public int? JobCode { get; set; }
    }
}
