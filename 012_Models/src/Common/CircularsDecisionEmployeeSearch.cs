using System;
using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>Which employees a circular goes to: the circular's own, or those of the chosen locations, divisions, departments, sections, positions and levels.</summary>
    public class CircularsDecisionEmployeeSearch
    {
        public int? CircularsDecisionCode { get; set; }
        public List<byte?> LocationCodeList { get; set; }
        public List<string> DivisionCodeList { get; set; }
        public List<string> DepartmentCodeList { get; set; }
        public List<string> SectionCodeList { get; set; }
        public List<string> PositionCodeList { get; set; }
        public List<byte?> LevelCodeList { get; set; }
        public int? LocationCode { get; set; }
    }
}
