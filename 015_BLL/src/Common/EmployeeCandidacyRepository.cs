using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.Common
{
    /// <summary>
    /// The employees put forward in the candidacy setups (tables EmployeeCandidacy and
    /// EmployeeCandidacyQuality) on SQL Server, read and written with Dapper.
    /// </summary>
    public partial class EmployeeCandidacyRepository : BaseRepository, IRepository<EmployeeCandidacyModel, int>
    {
        public EmployeeCandidacyRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                return "SELECT ec.EmployeeCandidacyID, ec.CandidacySetupCode, cs.CandidacyTypeCode, ec.SectionCode, ec.SectionName, ec.EmpCode, " +
                    (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, ec.Notes, ec.CandidacyDate, " +
                    "CAST(CASE WHEN cs.ToDate < CAST(GETDATE() AS date) THEN 1 ELSE 0 END AS bit) AS CandidacySetupExpired " +
                    "FROM EmployeeCandidacy ec INNER JOIN CandidacySetup cs ON cs.CandidacySetupCode = ec.CandidacySetupCode " +
                    "LEFT JOIN Employee e ON e.EmployeeCode = ec.EmpCode ";
            }
        }

        public List<EmployeeCandidacyModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeCandidacyModel>(Select + "ORDER BY ec.EmployeeCandidacyID DESC").ToList();
            }
        }

        public EmployeeCandidacyModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<EmployeeCandidacyModel>(Select + "WHERE ec.EmployeeCandidacyID = @id", new { id });
                if (model != null) model.CandidacyQualities = GetEmployeeCandidacyQuality(id);
                return model;
            }
        }

        /// <summary>
        /// One page of the candidacies of a setup and section (each optional), latest first unless the page
        /// asks for another order.
        /// </summary>
        public PagingResult<EmployeeCandidacyModel> GetEmployeeCandidacyDetails(int? candidacySetupCode, string sectionCode, PagingRequest paging)
        {
            string[] sortColumns = { "EmployeeCandidacyID", "EmpCode", "EmployeeName", "SectionName", "CandidacySetupCode", "CandidacyDate" };
            const string where = "WHERE (@candidacySetupCode IS NULL OR ec.CandidacySetupCode = @candidacySetupCode) " +
                "AND (@sectionCode IS NULL OR @sectionCode = '' OR ec.SectionCode = @sectionCode) ";
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => sortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "EmployeeCandidacyID DESC");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (System.Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var param = new { candidacySetupCode, sectionCode, skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<EmployeeCandidacyModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeeCandidacy ec " + where, param),
                    Items = connection.Query<EmployeeCandidacyModel>("SELECT * FROM (" + Select + where + ") r " + orderBy +
                        " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", param).ToList()
                };
            }
        }

        /// <summary>
        /// The marks given to the candidate for each quality standard (every standard, unmarked ones 0).
        /// </summary>
        public List<EmployeeCandidacyQualityModel> GetEmployeeCandidacyQuality(int? employeeCandidacyID)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeCandidacyQualityModel>(
                    "SELECT ISNULL(q.EmployeeCandidacyID, @id) AS EmployeeCandidacyID, s.QualityStandardCode, s." +
                    (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS QualityStandardName, ISNULL(q.CompetencyType, 0) AS CompetencyType " +
                    "FROM QualityStandard s LEFT JOIN EmployeeCandidacyQuality q ON q.QualityStandardCode = s.QualityStandardCode " +
                    "AND q.EmployeeCandidacyID = @id ORDER BY s.QualityStandardCode", new { id = employeeCandidacyID.GetValueOrDefault() }).ToList();
            }
        }

        /// <summary>
        /// True when the setup has ended; gives the setup's candidacy type.
        /// </summary>
        public bool CheckCandidacySetupIsExpired(int candidacySetupCode, out int candidacyTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var setup = connection.QueryFirstOrDefault<CandidacySetupModel>(
                    "SELECT CandidacyTypeCode, ToDate FROM CandidacySetup WHERE CandidacySetupCode = @candidacySetupCode", new { candidacySetupCode });
                candidacyTypeCode = setup?.CandidacyTypeCode ?? 0;
                return setup == null || setup.ToDate.Date < DateTime.Now.Date;
            }
        }

        /// <summary>
        /// Adds the candidacy with its marks. OperationResult is -1 when the employee is already a candidate
        /// in this setup, -2 when the section has put forward the most candidates its candidacy type allows.
        /// </summary>
        public int Add(EmployeeCandidacyModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                OperationResult = Validate(connection, model);
                if (OperationResult < 0) return 0;
                using (var transaction = connection.BeginTransaction())
                {
                    int id = connection.ExecuteScalar<int>(
                        "INSERT INTO EmployeeCandidacy (CandidacySetupCode, SectionCode, SectionName, EmpCode, Notes, CandidacyDate) " +
                        "VALUES (@CandidacySetupCode, @SectionCode, (SELECT TOP 1 Name FROM Section WHERE SectionCode = @SectionCode), @EmpCode, @Notes, GETDATE()); " +
                        "SELECT CAST(SCOPE_IDENTITY() AS int);", model, transaction);
                    SaveQualities(connection, transaction, id, model.CandidacyQualities);
                    transaction.Commit();
                    OperationResult = id > 0 ? 1 : 0;
                    return id;
                }
            }
        }

        public void Edit(EmployeeCandidacyModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                OperationResult = Validate(connection, model);
                if (OperationResult < 0) return;
                using (var transaction = connection.BeginTransaction())
                {
                    OperationResult = connection.Execute(
                        "UPDATE EmployeeCandidacy SET CandidacySetupCode = @CandidacySetupCode, SectionCode = @SectionCode, " +
                        "SectionName = (SELECT TOP 1 Name FROM Section WHERE SectionCode = @SectionCode), EmpCode = @EmpCode, Notes = @Notes " +
                        "WHERE EmployeeCandidacyID = @EmployeeCandidacyID", model, transaction);
                    SaveQualities(connection, transaction, model.EmployeeCandidacyID.GetValueOrDefault(), model.CandidacyQualities);
                    transaction.Commit();
                }
            }
        }

        private static int Validate(SqlConnection connection, EmployeeCandidacyModel model)
        {
            int sameEmployee = connection.ExecuteScalar<int>(
                "SELECT COUNT(1) FROM EmployeeCandidacy WHERE CandidacySetupCode = @CandidacySetupCode AND EmpCode = @EmpCode " +
                "AND EmployeeCandidacyID <> ISNULL(@EmployeeCandidacyID, 0)", model);
            if (sameEmployee > 0) return -1;
            int sectionFull = connection.ExecuteScalar<int>(
                "SELECT COUNT(1) FROM CandidacySetup cs INNER JOIN CandidacyType t ON t.CandidacyTypeCode = cs.CandidacyTypeCode " +
                "WHERE cs.CandidacySetupCode = @CandidacySetupCode AND t.MaxCandidatesCount > 0 AND t.MaxCandidatesCount <= " +
                "(SELECT COUNT(1) FROM EmployeeCandidacy ec WHERE ec.CandidacySetupCode = @CandidacySetupCode AND ec.SectionCode = @SectionCode " +
                "AND ec.EmployeeCandidacyID <> ISNULL(@EmployeeCandidacyID, 0))", model);
            return sectionFull > 0 ? -2 : 1;
        }

        private static void SaveQualities(SqlConnection connection, SqlTransaction transaction, int id, List<EmployeeCandidacyQualityModel> qualities)
        {
            connection.Execute("DELETE FROM EmployeeCandidacyQuality WHERE EmployeeCandidacyID = @id", new { id }, transaction);
            if (qualities == null) return;
            connection.Execute(
                "INSERT INTO EmployeeCandidacyQuality (EmployeeCandidacyID, QualityStandardCode, CompetencyType) VALUES (@EmployeeCandidacyID, @QualityStandardCode, @CompetencyType)",
                qualities.Where(p => p.CompetencyType > 0).Select(p => new { EmployeeCandidacyID = id, p.QualityStandardCode, p.CompetencyType }), transaction);
        }

        /// <summary>
        /// Deletes the candidacy with its marks; OperationResult is -1 when votes were cast for it.
        /// </summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM VotingCandidate WHERE EmployeeCandidacyID = @id", new { id }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM EmployeeCandidacyQuality WHERE EmployeeCandidacyID = @id", new { id }, transaction);
                    OperationResult = connection.Execute("DELETE FROM EmployeeCandidacy WHERE EmployeeCandidacyID = @id", new { id }, transaction);
                    transaction.Commit();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
