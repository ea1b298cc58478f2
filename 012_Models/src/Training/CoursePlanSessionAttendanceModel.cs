using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>An employee's attendance of a course plan's session.</summary>
    public class CoursePlanSessionAttendanceModel
    {
        public int? CoursePlanSessionAttendanceCode { get; set; }

        public int CoursePlanSessionCode { get; set; }

        public int EmployeeCode { get; set; }

        public bool IsAttended { get; set; }
    }
}
