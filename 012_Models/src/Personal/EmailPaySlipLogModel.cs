using System;

namespace Models.Personal
{
    /// <summary>One pay slip mail sent to an employee (table EmailPaySlipLog).</summary>
    public class EmailPaySlipLogModel
    {
        public int Id { get; set; }
        public string ToUser { get; set; }
        public int EmployeeCode { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public bool Status { get; set; }
        public string ErrorMessage { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public double Net { get; set; }
    }
}
