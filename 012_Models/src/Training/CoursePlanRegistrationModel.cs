using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>An employee's registration in a course plan, with its status.</summary>
    public class CoursePlanRegistrationModel
    {
        public int? CoursePlanRegistrationCode { get; set; }

        public int CoursePlanCode { get; set; }

        public int EmployeeCode { get; set; }

        public int? Status { get; set; }
    }
}
