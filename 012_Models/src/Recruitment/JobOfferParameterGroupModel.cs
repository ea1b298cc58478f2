using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobOfferParameterGroupModel
    {
        public int? JobOfferParameterGroupCode { get; set; }
    }
}
