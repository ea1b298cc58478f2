using System;

namespace Models.AdminComm
{
    /// <summary>A transaction of an employee (table AC_EmpTransaction) with its type and status.</summary>
    public class EmpTransactionModel
    {
        public int? EmpTransactionCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int? TransactionTypeCode { get; set; }
        public string TransactionTypeName { get; set; }
        public string Subject { get; set; }
        public string Details { get; set; }
        public DateTime? TransactionDate { get; set; }
        public int? TransactionStatusCode { get; set; }
        public string TransactionStatusName { get; set; }
        public int? LocationCode { get; set; }
        public int? CreatedBy { get; set; }
    }
}
