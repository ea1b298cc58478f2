using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>The search of a course's media.</summary>
    public class SearchCourseMediaModel : QuickSearchModel
    {
        public int? CourseCode { get; set; }
    }
}
