using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>An employee a course plan is open to.</summary>
    public class CoursePlanEmployeeModel
    {
        public int EmployeeCode { get; set; }

        public int CoursePlanCode { get; set; }

        public string EmployeeName { get; set; }

        public bool IsSelected { get; set; }
    }
}
