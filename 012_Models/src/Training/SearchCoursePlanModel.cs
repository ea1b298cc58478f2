using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>The search of the course plans.</summary>
    public class SearchCoursePlanModel : QuickSearchModel
    {
        public int? CourseCode { get; set; }

        public int? Status { get; set; }
    }
}
