using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>An employee's grade in a course plan.</summary>
    public class CoursePlanEmployeeDegreeModel
    {
        public int? CoursePlanEmployeeDegreeCode { get; set; }

        public int CoursePlanCode { get; set; }

        public int EmployeeCode { get; set; }

        public decimal? Degree { get; set; }
    }
}
