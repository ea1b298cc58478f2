using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm.Tracks
{
    /// <summary>
    /// The administrative communications' tracks (table AC_Track) and their steps (AC_TrackDetail: the user types, in StepNumber
    /// order, with their names from WF_UserType), with Dapper. A track given to employees (AC_EmployeeTrack) is not deleted.
    /// </summary>
    public partial class TrackRepository : BaseRepository, IDisposable
    {
        public TrackRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }

        private string Select => "SELECT TrackCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName FROM AC_Track ";

        public List<TrackModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TrackModel>(Select + "ORDER BY TrackCode").ToList();
            }
        }

        /// <summary>A page of the tracks, sorted by the asked columns (else by code).</summary>
        public PagingResult<TrackModel> GetAll(PagingRequest paging)
        {
            var allowed = new[] { "TrackCode", "Name", "Arabic_Name", "DisplayName" };
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(s => s != null && allowed.Contains(s.ColumnName))
                .Select(s => s.ColumnName + (s.SortDirection == SortDirection.Descending ? " DESC" : "")).ToList();
            var sql = "SELECT * FROM (" + Select + ") t ORDER BY " + (sorts.Any() ? string.Join(", ", sorts) : "TrackCode");
            var parameters = new DynamicParameters();
            if (paging != null && paging.PageSize > 0)
            {
                sql += " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
                parameters.Add("skip", (Math.Max(paging.Page, 1) - 1) * paging.PageSize);
                parameters.Add("take", paging.PageSize);
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<TrackModel>
                {
                    Items = connection.Query<TrackModel>(sql, parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_Track")
                };
            }
        }

        /// <summary>The track with its steps in order.</summary>
        public TrackModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var track = connection.QuerySingle<TrackModel>(Select + "WHERE TrackCode = @id", new { id });
                track.AC_TrackDetail = connection.Query<TrackDetailModel>(
                    "SELECT d.TrackDetailCode, d.TrackCode, d.UserTypeCode, d.StepNumber, u." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS UserTypeName FROM AC_TrackDetail d LEFT JOIN WF_UserType u ON u.UserTypeId = d.UserTypeCode WHERE d.TrackCode = @id ORDER BY d.StepNumber",
                    new { id }).ToList();
                return track;
            }
        }

        /// <summary>The track as it is stored (for the audit log).</summary>
        public TrackModel GetTrackById(int id) => GetById(id);

        /// <summary>Adds the track and its steps (numbered in their order); returns its code.</summary>
        public int Add(TrackModel track)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var code = connection.ExecuteScalar<int>(
                        "INSERT INTO AC_Track (Name, Arabic_Name) VALUES (@Name, @Arabic_Name); SELECT CAST(SCOPE_IDENTITY() AS int)", track, transaction);
                    InsertSteps(connection, transaction, code, track);
                    transaction.Commit();
                    OperationResult = 1;
                    return code;
                }
            }
        }

        /// <summary>Writes the track's names and replaces its steps with the model's.</summary>
        public void Edit(TrackModel track)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var rows = connection.Execute("UPDATE AC_Track SET Name = @Name, Arabic_Name = @Arabic_Name WHERE TrackCode = @TrackCode", track, transaction);
                    connection.Execute("DELETE FROM AC_TrackDetail WHERE TrackCode = @TrackCode", track, transaction);
                    InsertSteps(connection, transaction, track.TrackCode.GetValueOrDefault(), track);
                    transaction.Commit();
                    OperationResult = rows > 0 ? 1 : -2;
                }
            }
        }

        private static void InsertSteps(SqlConnection connection, SqlTransaction transaction, int trackCode, TrackModel track)
        {
            int step = 1;
            foreach (var detail in track.AC_TrackDetail ?? new List<TrackDetailModel>())
            {
                connection.Execute("INSERT INTO AC_TrackDetail (TrackCode, UserTypeCode, StepNumber) VALUES (@trackCode, @userTypeCode, @step)",
                    new { trackCode, userTypeCode = detail.UserTypeCode, step = step++ }, transaction);
            }
        }

        /// <summary>Deletes the track and its steps; OperationResult is -1 (nothing deleted) when employees have the track.</summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_EmployeeTrack WHERE TrackCode = @id", new { id }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM AC_TrackDetail WHERE TrackCode = @id", new { id }, transaction);
                    OperationResult = connection.Execute("DELETE FROM AC_Track WHERE TrackCode = @id", new { id }, transaction);
                    transaction.Commit();
                }
            }
        }
    }
}
