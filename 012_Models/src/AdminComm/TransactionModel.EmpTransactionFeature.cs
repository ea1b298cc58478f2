using System;
using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>The members of a transaction that an employee's transaction's referral to the department sets.</summary>
    public partial class TransactionModel
    {
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        /// <summary>The employee's transaction the transaction was made from.</summary>
        public int? EmpTransactionCode { get; set; }
        /// <summary>The steps of the employee's transaction whose comments the department is shown.</summary>
        public List<int> LstEmpTransHistoryCode { get; set; }
        public List<TransactionFileModel> TransactionFiles { get; set; } = new List<TransactionFileModel>();
    }

    /// <summary>A file of a transaction, kept in the branch's AdminCommTransactionFolder.</summary>
    public class TransactionFileModel
    {
        public string FilePath { get; set; }
        /// <summary>Taken from the employee's transaction's folder (else uploaded to the user's temp folder).</summary>
        public bool FromEmpTrans { get; set; }
    }
}
