using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>The search of a course plan's sessions.</summary>
    public class SearchCoursePlanSessionModel : QuickSearchModel
    {
        public int? CoursePlanCode { get; set; }
    }
}
