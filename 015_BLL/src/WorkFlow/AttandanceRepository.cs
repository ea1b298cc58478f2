using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The monthly close of the sections' attendance (CloseAttendance with its CloseAttendanceDetail employees), read and
    /// written with Dapper. Partial: the attendance sheet and privilege screens add their members in their own files.
    /// </summary>
    public partial class AttandanceRepository : BaseRepository
    {
        public AttandanceRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The employees whose attendance is closed for the month in the sections.</summary>
        public List<int> GetEmployeeClosedAttandance(List<string> sectionCodes, int year, int month)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT DISTINCT d.EmployeeCode FROM CloseAttendance c INNER JOIN CloseAttendanceDetail d ON d.CloseAttendanceCode = c.CloseAttendanceCode " +
                    "WHERE c.SectionCode IN @sectionCodes AND c.PYear = @year AND c.Period = @month",
                    new { sectionCodes = sectionCodes ?? new List<string>(), year, month }).ToList();
            }
        }

        /// <summary>The closes of the month for the sections, each with its employees.</summary>
        public List<CloseAttendanceModel> GetClosedAttandance(List<string> sectionCodes, int year, int month)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var closes = connection.Query<CloseAttendanceModel>("SELECT CloseAttendanceCode, SectionCode, Period, PYear, CreatedBy, CreationDate, ModifiedBy, ModificationDate " +
                    "FROM CloseAttendance WHERE SectionCode IN @sectionCodes AND PYear = @year AND Period = @month",
                    new { sectionCodes = sectionCodes ?? new List<string>(), year, month }).ToList();
                if (closes.Count == 0) return closes;
                var details = connection.Query<CloseAttendanceDetailModel>("SELECT CloseAttendanceCode, EmployeeCode, CreationDate FROM CloseAttendanceDetail WHERE CloseAttendanceCode IN @codes",
                    new { codes = closes.Select(c => c.CloseAttendanceCode).ToList() }).ToList();
                closes.ForEach(c => c.CloseAttendanceDetail = details.Where(d => d.CloseAttendanceCode == c.CloseAttendanceCode).ToList());
                return closes;
            }
        }

        /// <summary>
        /// Writes a close back with the employees it still covers: the detail rows of the others are removed, which reopens
        /// their attendance. OperationResult is the number of rows written.
        /// </summary>
        public void ReOpenAttendance(CloseAttendanceModel model)
        {
            var kept = (model.CloseAttendanceDetail ?? new List<CloseAttendanceDetailModel>()).Select(d => d.EmployeeCode).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int rows = connection.Execute("UPDATE CloseAttendance SET ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate WHERE CloseAttendanceCode = @CloseAttendanceCode",
                        model, transaction);
                    rows += connection.Execute("DELETE FROM CloseAttendanceDetail WHERE CloseAttendanceCode = @code" + (kept.Count > 0 ? " AND EmployeeCode NOT IN @kept" : ""),
                        new { code = model.CloseAttendanceCode, kept }, transaction);
                    transaction.Commit();
                    OperationResult = rows;
                }
            }
        }
    }
}
