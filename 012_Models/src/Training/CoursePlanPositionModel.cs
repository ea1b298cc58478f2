using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A position a course plan is open to.</summary>
    public class CoursePlanPositionModel
    {
        public string PositionCode { get; set; }

        public int CoursePlanCode { get; set; }

        public string PositionName { get; set; }

        public bool IsSelected { get; set; }
    }
}
