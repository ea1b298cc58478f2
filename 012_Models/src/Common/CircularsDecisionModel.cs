using System;
using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>A circular or decision published to employees, kept by the ERP web API (CircularsDecision endpoints); a draft until published.
    /// Its receivers are the employees of the chosen locations, divisions, departments, sections, positions and levels
    /// (the lists CircularsDecisionController.CircularsDecisionEmployees_Read searches by).</summary>
    public class CircularsDecisionModel
    {
        public int? CircularsDecisionCode { get; set; }
        public DateTime? EventDate { get; set; }
        public bool IsDraft { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public int? CircularsDecisionTypeCode { get; set; }
        public List<byte?> LocationCodeList { get; set; }
        public List<string> DivisionCodeList { get; set; }
        public List<string> DepartmentCodeList { get; set; }
        public List<string> SectionCodeList { get; set; }
        public List<string> PositionCodeList { get; set; }
        public List<byte?> LevelCodeList { get; set; }
        public List<CircularsDecisionFileModel> CircularsDecisionFilesNavigations { get; set; } = new List<CircularsDecisionFileModel>();
    }
}
