using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class TimeAttendanceEvaluationModel
    {
        public int? TimeAttendanceEvaluationCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int EvaluationPeriodCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int PointCategoryCode { get; set; }
        public int? TypeCode { get; set; }
        public int Count { get; set; }
        public double Points { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
    }
}
