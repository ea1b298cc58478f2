using System;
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
    /// The new-hire requests (table WF_NewHireRequest, with the name of their track from WF_Track), with Dapper.
    /// The class is partial: the request screen adds the members it needs in its own part.
    /// </summary>
    public partial class NewHireRequestRepository : BaseRepository, IDisposable
    {
        public NewHireRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT r.NewHireRequestCode, r.EmployeeCode, r.Name, r.Arabic_Name, r.TrackCode, " + (LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName, " +
            "r.LocationCode, r.DivisionCode, r.DepartmentCode, r.SectionCode, r.ForeignerUserCode, r.FileName, r.EmployeeImage, r.Closed, " +
            "r.MainType, r.CancelRequestNumber, r.HRApproval, r.GenderCode, r.Org4Code, r.Org5Code, r.ProjectCode, r.ContractCode, r.ContractDate, r.ContractEndDate, " +
            "r.CreatedBy, r.CreationDate, r.CreationDateHijri, r.ModifiedBy, r.ModificationDate, r.ModificationDateHijri " +
            "FROM WF_NewHireRequest r LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode ";

        public List<NewHireRequestModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NewHireRequestModel>(Select + "ORDER BY r.NewHireRequestCode").ToList();
            }
        }

        public NewHireRequestModel GetById(int newHireRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<NewHireRequestModel>(Select + "WHERE r.NewHireRequestCode = @newHireRequestCode", new { newHireRequestCode });
            }
        }

        /// <summary>The code the next hired employee gets: one above the highest code of the employees and of the requests.</summary>
        public int GetNextEmployeeCode()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT ISNULL(MAX(Code), 0) + 1 FROM (SELECT MAX(EmployeeCode) AS Code FROM Employee UNION ALL SELECT MAX(EmployeeCode) FROM WF_NewHireRequest) c");
            }
        }

        /// <summary>True when a request is signed along the track, so the track may not change.</summary>
        public bool CheckHaveNewHireRequestByTrackId(int trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_NewHireRequest WHERE TrackCode = @trackId", new { trackId }) > 0;
            }
        }

        /// <summary>Clears the file of a request whose file was not found when the files were moved to the request's folder.</summary>
        public void TempUpdateToFixIssues(int newHireRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_NewHireRequest SET FileName = NULL WHERE NewHireRequestCode = @newHireRequestCode", new { newHireRequestCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
