using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobTypeModel
    {
        public int? JobTypeCode { get; set; }
    }
}
