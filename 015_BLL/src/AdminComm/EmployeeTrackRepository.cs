using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm.Tracks;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm.Tracks
{
    /// <summary>
    /// The track each employee's transactions of each transaction type take (table AC_EmployeeTrack: EmployeeTrackCode, EmployeeCode,
    /// TransactionTypeCode, TrackCode), with the names from Employee, Section, AC_TransactionType and AC_Track; Dapper.
    /// </summary>
    public class EmployeeTrackRepository : BaseRepository, IDisposable
    {
        public EmployeeTrackRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }

        private string Name => LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";

        private string Select =>
            "SELECT et.EmployeeTrackCode, et.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, s." + Name + " AS SectionName, et.TransactionTypeCode, " +
            "tt." + Name + " AS TransactionTypeName, et.TrackCode, t." + Name + " AS TrackName FROM AC_EmployeeTrack et " +
            "LEFT JOIN Employee e ON e.EmployeeCode = et.EmployeeCode LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
            "LEFT JOIN AC_TransactionType tt ON tt.TransactionTypeCode = et.TransactionTypeCode LEFT JOIN AC_Track t ON t.TrackCode = et.TrackCode ";

        /// <summary>A page of the employees' tracks of the user's sections (and of the user himself), sorted by the asked columns.</summary>
        public PagingResult<EmployeeTrackModel> GetAll(int? employeeCode, List<string> userSections, PagingRequest paging)
        {
            var where = "WHERE (e.SectionCode IN @sections OR et.EmployeeCode = @employeeCode) ";
            var parameters = new DynamicParameters();
            parameters.Add("sections", (userSections == null || userSections.Count == 0) ? new List<string> { string.Empty } : userSections);
            parameters.Add("employeeCode", employeeCode ?? 0);
            var allowed = new[] { "EmployeeTrackCode", "EmployeeCode", "EmployeeName", "SectionName", "TransactionTypeName", "TrackName" };
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(s => s != null && allowed.Contains(s.ColumnName))
                .Select(s => s.ColumnName + (s.SortDirection == SortDirection.Descending ? " DESC" : "")).ToList();
            var sql = "SELECT * FROM (" + Select + where + ") x ORDER BY " + (sorts.Any() ? string.Join(", ", sorts) : "EmployeeCode, TransactionTypeCode");
            if (paging != null && paging.PageSize > 0)
            {
                sql += " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
                parameters.Add("skip", (Math.Max(paging.Page, 1) - 1) * paging.PageSize);
                parameters.Add("take", paging.PageSize);
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<EmployeeTrackModel>
                {
                    Items = connection.Query<EmployeeTrackModel>(sql, parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_EmployeeTrack et LEFT JOIN Employee e ON e.EmployeeCode = et.EmployeeCode " + where, parameters)
                };
            }
        }

        public EmployeeTrackModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeTrackModel>(Select + "WHERE et.EmployeeTrackCode = @id", new { id });
            }
        }

        /// <summary>The employee's tracks, one a transaction type.</summary>
        public List<EmployeeTrackModel> GetByEmployeeId(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeTrackModel>(Select + "WHERE et.EmployeeCode = @employeeCode ORDER BY et.TransactionTypeCode", new { employeeCode }).ToList();
            }
        }

        /// <summary>The track the employee's transactions of the type take; null when none is set.</summary>
        public EmployeeTrackModel GetEmployeeTrack(int employeeCode, int transactionTypeCode) => GetEmployeeTrackForLog(employeeCode, transactionTypeCode);

        public EmployeeTrackModel GetEmployeeTrackForLog(int employeeCode, int transactionTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeTrackModel>(Select + "WHERE et.EmployeeCode = @employeeCode AND et.TransactionTypeCode = @transactionTypeCode",
                    new { employeeCode, transactionTypeCode });
            }
        }

        public void Add(EmployeeTrackModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "INSERT INTO AC_EmployeeTrack (EmployeeCode, TransactionTypeCode, TrackCode) VALUES (@EmployeeCode, @TransactionTypeCode, @TrackCode)", model);
            }
        }

        /// <summary>Sets the track of the employee's transaction type.</summary>
        public void Edit(EmployeeTrackModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE AC_EmployeeTrack SET TrackCode = @TrackCode WHERE EmployeeCode = @EmployeeCode AND TransactionTypeCode = @TransactionTypeCode", model);
            }
        }

        /// <summary>True when any of the employees has a track row already.</summary>
        public bool AreSectionEmployeesAssignedToTrack(List<int> employeeCodes)
        {
            if (employeeCodes == null || employeeCodes.Count == 0)
                return false;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_EmployeeTrack WHERE EmployeeCode IN @employeeCodes", new { employeeCodes }) > 0;
            }
        }

        /// <summary>Deletes the row; deletedRecords gets it (nothing is updated instead, so updatedRecord stays as given).</summary>
        public void Delete(int id, ref EmployeeTrackModel updatedRecord, ref List<EmployeeTrackModel> deletedRecords)
        {
            var row = GetById(id);
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM AC_EmployeeTrack WHERE EmployeeTrackCode = @id", new { id });
            }
            if (OperationResult > 0 && row != null)
                (deletedRecords = deletedRecords ?? new List<EmployeeTrackModel>()).Add(row);
        }
    }
}
