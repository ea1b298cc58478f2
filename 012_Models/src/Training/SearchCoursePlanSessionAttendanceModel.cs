using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>The search of a session's attendance.</summary>
    public class SearchCoursePlanSessionAttendanceModel : QuickSearchModel
    {
        public int? CoursePlanSessionCode { get; set; }
    }
}
