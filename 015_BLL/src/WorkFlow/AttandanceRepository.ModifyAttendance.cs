using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class AttandanceRepository
    {
        /// <summary>The stored attendance-change periods of the users.</summary>
        public List<UserModifyAttendanceModel> GetUserModifyAttendance(List<int> securityUserCodes)
        {
            if (securityUserCodes == null || securityUserCodes.Count == 0)
                return new List<UserModifyAttendanceModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserModifyAttendanceModel>("SELECT SecurityUserCode, PeriodAllowedModifiedBeforeTodayDate, PeriodAllowedModifiedAfterTodayDate, CreatedBy, CreationDate " +
                    "FROM UserModifyAttendance WHERE SecurityUserCode IN @securityUserCodes", new { securityUserCodes }).ToList();
            }
        }

        /// <summary>
        /// Stores a user's periods (replacing the row the user had), or removes the row of a user no longer selected.
        /// OperationResult is the number of rows written.
        /// </summary>
        public void SaveUserModifyAttendance(UserModifyAttendanceModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int rows = connection.Execute("DELETE FROM UserModifyAttendance WHERE SecurityUserCode = @SecurityUserCode", model, transaction);
                    if (model.IsSelected)
                        rows = connection.Execute("INSERT INTO UserModifyAttendance (SecurityUserCode, PeriodAllowedModifiedBeforeTodayDate, PeriodAllowedModifiedAfterTodayDate, CreatedBy, CreationDate) " +
                            "VALUES (@SecurityUserCode, @PeriodAllowedModifiedBeforeTodayDate, @PeriodAllowedModifiedAfterTodayDate, @CreatedBy, @CreationDate)", model, transaction);
                    transaction.Commit();
                    OperationResult = rows;
                }
            }
        }
    }
}
