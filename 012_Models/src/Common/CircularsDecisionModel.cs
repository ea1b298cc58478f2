using System;
using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>A circular or decision published to employees, kept by the ERP web API (CircularsDecision endpoints); a draft until published.</summary>
    public class CircularsDecisionModel
    {
        public int? CircularsDecisionCode { get; set; }
        public DateTime? EventDate { get; set; }
        public bool IsDraft { get; set; }
        public List<CircularsDecisionFileModel> CircularsDecisionFilesNavigations { get; set; } = new List<CircularsDecisionFileModel>();
    }
}
