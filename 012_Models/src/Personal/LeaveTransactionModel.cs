using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>A vacation or leave of the employee (table LeaveTransaction).</summary>
    public class LeaveTransactionModel
    {
        public int EmployeeCode { get; set; }
        public int? VacationCode { get; set; }
        public string VacationName { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string FromDateHijri { get; set; }
        public string ToDateHijri { get; set; }
        public double? Days { get; set; }
    }
}
