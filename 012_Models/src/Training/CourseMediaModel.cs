using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A medium (title, description, link) of a course.</summary>
    public class CourseMediaModel
    {
        public int? CourseMediaCode { get; set; }

        public int? CourseCode { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        public bool IsSelected { get; set; }
    }
}
