using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    /// <summary>The element's own set-up screen: its audit columns and whom it is for (saved with it).</summary>
    public partial class AppraisalElementModel
    {
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        /// <summary>True when an approval of the evaluation elements holds the element and an opinion on it waits.</summary>
        [NotMapped]
        public bool CantEdit { get; set; }
        [NotMapped]
        public List<AppraisalElementCategoryModel> AppraisalElementCategories { get; set; } = new List<AppraisalElementCategoryModel>();
        [NotMapped]
        public List<AppraisalElementSectionModel> AppraisalElementSections { get; set; } = new List<AppraisalElementSectionModel>();
        [NotMapped]
        public List<AppraisalElementLevelModel> AppraisalElementLevels { get; set; } = new List<AppraisalElementLevelModel>();
        [NotMapped]
        public List<AppraisalElementPositionModel> AppraisalElementPositions { get; set; } = new List<AppraisalElementPositionModel>();
        [NotMapped]
        public List<AppraisalElementEmployeeModel> AppraisalElementEmployees { get; set; } = new List<AppraisalElementEmployeeModel>();
    }

    /// <summary>Whether an element's weight is capped per position or per employee (setting APPEvaluationElementWeightDependOn).</summary>
    public enum ElementWeightDependOn
    {
        Position = 1,
        Employee = 2
    }
}
