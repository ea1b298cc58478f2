using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A section a course plan is open to.</summary>
    public class CoursePlanSectionModel
    {
        public string SectionCode { get; set; }

        public int CoursePlanCode { get; set; }

        public string SectionName { get; set; }

        public bool IsSelected { get; set; }

        public bool IsForAllPositions { get; set; }
    }
}
