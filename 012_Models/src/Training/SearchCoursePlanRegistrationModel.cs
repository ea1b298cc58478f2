using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>The search of the course plans' registrations.</summary>
    public class SearchCoursePlanRegistrationModel : QuickSearchModel
    {
        public int? CoursePlanCode { get; set; }

        public int? EmployeeCode { get; set; }
    }
}
