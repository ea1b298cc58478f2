using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A course medium chosen for a course plan.</summary>
    public class CoursePlanMediaModel
    {
        public int? CoursePlanMediaCode { get; set; }

        public int? CoursePlanCode { get; set; }

        public int? CourseMediaCode { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        public bool IsSelected { get; set; }
    }
}
