using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;

namespace BLL.AdminComm
{
    /// <summary>An employee's transaction's referral to the department (EmpTransactionFeatureController).</summary>
    public partial class EmpTransactionRepository
    {
        public List<EmpTransactionFileModel> GetEmpTransactionAttachments(int empTransactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<EmpTransactionFileModel>("SELECT EmpTransactionCode, FilePath FROM AC_EmpTransactionFile WHERE EmpTransactionCode = @empTransactionCode ORDER BY FilePath",
                    new { empTransactionCode }).ToList();
        }

        /// <summary>The transaction's steps that carry a comment, in order.</summary>
        public List<EmpTransactionHistoryModel> GetEmpTransactionComments(int empTransactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<EmpTransactionHistoryModel>(HistorySelect + "WHERE h.EmpTransactionCode = @empTransactionCode AND h.Comment IS NOT NULL AND h.Comment <> '' " +
                    "ORDER BY h.EmpTransactionHistoryCode", new { empTransactionCode }).ToList();
        }

        /// <summary>Shows the steps' comments to the department; OperationResult is the rows changed.</summary>
        public void UpdateVisibleTransactionHistory(List<int> empTransHistoryCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = empTransHistoryCodes.Count == 0 ? 0 : connection.Execute("UPDATE AC_EmpTransactionHistory SET IsVisible = 1 WHERE EmpTransactionHistoryCode IN @empTransHistoryCodes",
                    new { empTransHistoryCodes });
        }

        /// <summary>Gives the transaction the step's status and adds the step; OperationResult is the rows added.</summary>
        public void UpdateEmpTransactionStatus(int empTransactionCode, EmpTransactionHistoryModel history)
        {
            history.EmpTransactionCode = empTransactionCode;
            ReferralTransaction(history);
        }
    }
}
