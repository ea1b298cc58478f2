using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>The search of the courses' list.</summary>
    public class SearchCourseModel : QuickSearchModel
    {
        public int? CourseCategoryCode { get; set; }
    }
}
