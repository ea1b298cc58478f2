using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisalElementSectionModel
    {
        public string SectionCode { get; set; }
    }
}
