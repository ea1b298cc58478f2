using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A planned run of a course (dates, trainer, status 0 on hold / 1 published / 2 closed) with its outline, media, sections, levels, positions and employees.</summary>
    public class CoursePlanModel
    {
        public int? CoursePlanCode { get; set; }

        public int CoursePlanNumber { get; set; }

        public int? CourseCode { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public int? Status { get; set; }

        public int? InternalTrainerCode { get; set; }

        public int? ExternalTrainerCode { get; set; }

        public int IsTrainer { get; set; }

        public int ClientCode { get; set; }

        public int BranchId { get; set; }

        public string BranchName { get; set; }

        public List<CoursePlanOutLineModel> CoursePlanOutLines { get; set; } = new List<CoursePlanOutLineModel>();

        public List<CoursePlanMediaModel> CoursePlanMedias { get; set; } = new List<CoursePlanMediaModel>();

        public List<CoursePlanSectionModel> CoursePlanSections { get; set; }

        public List<CoursePlanLevelModel> CoursePlanLevels { get; set; }

        public List<CoursePlanPositionModel> CoursePlanPositions { get; set; }

        public List<CoursePlanEmployeeModel> CoursePlanEmployees { get; set; }
    }
}
