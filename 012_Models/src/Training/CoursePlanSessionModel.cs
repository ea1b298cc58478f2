using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A session of a course plan.</summary>
    public class CoursePlanSessionModel
    {
        public int? CoursePlanSessionCode { get; set; }

        public int CoursePlanCode { get; set; }

        public DateTime? SessionDate { get; set; }

        public string Notes { get; set; }
    }
}
