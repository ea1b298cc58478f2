using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.Common
{
    /// <summary>
    /// The conditions that pick the employees a setting (TypeCode) of a record (ReferenceId) applies to:
    /// locations, divisions, departments, sections, positions and levels, each kept as a comma-separated
    /// list of codes (empty = any).
    /// </summary>
    public class EmployeeFilteringModel
    {
        public int TypeCode { get; set; }

        public int ReferenceId { get; set; }

        public bool IsActive { get; set; }

        public string LocationCodes { get; set; }

        public string DivisionCodes { get; set; }

        public string DepartmentCodes { get; set; }

        public string SectionCodes { get; set; }

        public string PositionCodes { get; set; }

        public string LevelCodes { get; set; }

        public List<byte> LocationCodeLst { get { return Split(LocationCodes).Select(byte.Parse).ToList(); } }

        public List<string> DivisionCodeLst { get { return Split(DivisionCodes); } }

        public List<string> DepartmentCodeLst { get { return Split(DepartmentCodes); } }

        public List<string> SectionCodeLst { get { return Split(SectionCodes); } }

        public List<string> PositionCodeLst { get { return Split(PositionCodes); } }

        public List<byte> LevelCodeLst { get { return Split(LevelCodes).Select(byte.Parse).ToList(); } }

        private static List<string> Split(string codes)
        {
            return (codes ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
        }
    }
}
