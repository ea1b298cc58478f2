using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>A task given to the employee (table EmployeeTask).</summary>
    public class TaskModel
    {
        public int TaskCode { get; set; }
        public int EmployeeCode { get; set; }
        public int? CategoryTaskCode { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public byte? Status { get; set; }
    }
}
