using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class SectionRelationshipModel
    {
        public string SectionCode { get; set; }
        public string RelatedSectionCode { get; set; }
        public string RelatedSectionName { get; set; }
        public bool IsSelected { get; set; }
    }
}
