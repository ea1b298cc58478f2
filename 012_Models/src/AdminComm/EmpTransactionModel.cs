using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.WorkFlow;

namespace Models.AdminComm
{
    /// <summary>
    /// A transaction of an employee (table AC_EmpTransaction) with its type and status. It goes from user to user either along
    /// a track (RoutingType.Notification: the track's user types, relative to the employee) or to the holder of a chosen user type
    /// for the sender; each step is a history row (AC_EmpTransactionHistory); its files are AC_EmpTransactionFile.
    /// </summary>
    public class EmpTransactionModel
    {
        public int? EmpTransactionCode { get; set; }
        [Required]
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        [Required]
        public int? TransactionTypeCode { get; set; }
        public string TransactionTypeName { get; set; }
        [Required]
        public string Subject { get; set; }
        public string Details { get; set; }
        public string Body { get; set; }
        public DateTime TransactionDate { get; set; }
        public string TransactionDateHijri { get; set; }
        public int? TransactionStatusCode { get; set; }
        public string TransactionStatusName { get; set; }
        /// <summary>The status the form asks for (1 new, 4 send on: <see cref="EmpTransactionStatus"/>), stored as TransactionStatusCode.</summary>
        public int EmpTransactionStatusCode { get; set; }
        public int? PriorityDegreeCode { get; set; }
        public string PriorityDegreeName { get; set; }
        public RoutingType RoutingType { get; set; }
        public int? TrackCode { get; set; }
        public int? UserTypeCode { get; set; }
        public string Comment { get; set; }
        public int? LocationCode { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public List<EmpTransactionHistoryModel> TransactionHistories { get; set; } = new List<EmpTransactionHistoryModel>();
        public List<EmpTransactionFileModel> TransactionFiles { get; set; } = new List<EmpTransactionFileModel>();
    }

    /// <summary>A step of an employee's transaction (table AC_EmpTransactionHistory): who sent it to whom, with which status.</summary>
    public class EmpTransactionHistoryModel
    {
        public int? EmpTransactionHistoryCode { get; set; }
        public int EmpTransactionCode { get; set; }
        public int EmpTransactionStatusCode { get; set; }
        public string EmpTransactionStatusName { get; set; }
        public int FromUserCode { get; set; }
        public string FromUserName { get; set; }
        public int? ToUserCode { get; set; }
        public string ToUserName { get; set; }
        public DateTime ChangeDate { get; set; }
        public string ChangeDateHijri { get; set; }
        public string Comment { get; set; }
        public int StepNumber { get; set; }
        public bool IsRecieved { get; set; }
        public DateTime? ReceivingDate { get; set; }
        public string ReceivingDateHijri { get; set; }
    }

    /// <summary>A file of an employee's transaction (table AC_EmpTransactionFile), kept in the branch's AdminCommEmpTransactionFolder.</summary>
    public class EmpTransactionFileModel
    {
        public int EmpTransactionCode { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>The statuses of an employee's transaction (table AC_EmpTransactionStatus).</summary>
    public enum EmpTransactionStatus
    {
        New = 1,
        InProgress = 2,
        Closed = 3,
        Notified = 4,
        UpdateRequest = 5,
        ClosedAndPublished = 6
    }

    /// <summary>What a change of an employee's transaction's steps was, for the audit log.</summary>
    public enum DataTransactionOperation
    {
        Receive = 1,
        Accept = 2,
        RequestUpdate = 3
    }
}
