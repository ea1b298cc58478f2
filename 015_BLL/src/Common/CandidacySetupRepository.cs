using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The CandidacySetup table on SQL Server (the rounds of each candidacy type), read and written with
    /// Dapper.
    /// </summary>
    public class CandidacySetupRepository : BaseRepository, IRepository<CandidacySetupModel, int>
    {
        public CandidacySetupRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                string name = LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name";
                return "SELECT s.CandidacySetupCode, s.CandidacyTypeCode, " + name + " AS CandidacyTypeName, s.AnnualMonthly, s.[Year], " +
                    "s.FromMonth, s.ToMonth, s.FromDate, s.ToDate, " +
                    name + " + N' ' + CONVERT(nvarchar(10), s.FromDate, 23) + N' - ' + CONVERT(nvarchar(10), s.ToDate, 23) AS DisplayName " +
                    "FROM CandidacySetup s INNER JOIN CandidacyType t ON t.CandidacyTypeCode = s.CandidacyTypeCode ";
            }
        }

        private List<CandidacySetupModel> Query(string where, object param)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<CandidacySetupModel>(Select + where, param).ToList();
            }
        }

        public List<CandidacySetupModel> GetAll()
        {
            return Query("ORDER BY s.FromDate DESC", null);
        }

        public CandidacySetupModel GetById(int id)
        {
            return Query("WHERE s.CandidacySetupCode = @id", new { id }).FirstOrDefault();
        }

        /// <summary>
        /// Every setup of a candidacy type, latest first.
        /// </summary>
        public List<CandidacySetupModel> GetCandidacySetup(int candidacyTypeCode)
        {
            return Query("WHERE s.CandidacyTypeCode = @candidacyTypeCode ORDER BY s.FromDate DESC", new { candidacyTypeCode });
        }

        /// <summary>
        /// The setups of a candidacy type that have not ended yet, so candidates may still be added.
        /// </summary>
        public List<CandidacySetupModel> GetAvailableCandidacySetup(int candidacyTypeCode)
        {
            return Query("WHERE s.CandidacyTypeCode = @candidacyTypeCode AND s.ToDate >= @today ORDER BY s.FromDate",
                new { candidacyTypeCode, today = DateTime.Now.Date });
        }

        /// <summary>
        /// The setups of a candidacy type in one year.
        /// </summary>
        public List<CandidacySetupModel> GetCandidacySetupSortByYear(int? year, int candidacyTypeCode)
        {
            return Query("WHERE s.CandidacyTypeCode = @candidacyTypeCode AND s.[Year] = @year ORDER BY s.FromDate",
                new { candidacyTypeCode, year });
        }

        public DateTime GetToDateFromCandidacySetup(int candidacySetupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<DateTime>("SELECT ToDate FROM CandidacySetup WHERE CandidacySetupCode = @candidacySetupCode",
                    new { candidacySetupCode });
            }
        }

        public int GetTypeForCandidacySetup(int candidacySetupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT CandidacyTypeCode FROM CandidacySetup WHERE CandidacySetupCode = @candidacySetupCode",
                    new { candidacySetupCode });
            }
        }

        /// <summary>
        /// -1 when another setup of the same candidacy type covers any day of this one (the same year, or
        /// one of the chosen months), else 1.
        /// </summary>
        public int ValidateSave(CandidacySetupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int overlapping = connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM CandidacySetup WHERE CandidacyTypeCode = @CandidacyTypeCode " +
                    "AND CandidacySetupCode <> ISNULL(@CandidacySetupCode, 0) AND FromDate <= @ToDate AND ToDate >= @FromDate", model);
                return overlapping > 0 ? -1 : 1;
            }
        }

        public int Add(CandidacySetupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO CandidacySetup (CandidacyTypeCode, AnnualMonthly, [Year], FromMonth, ToMonth, FromDate, ToDate) " +
                    "VALUES (@CandidacyTypeCode, @AnnualMonthly, @Year, @FromMonth, @ToMonth, @FromDate, @ToDate); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                model.CandidacySetupCode = code;
                return code;
            }
        }

        public void Edit(CandidacySetupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE CandidacySetup SET CandidacyTypeCode = @CandidacyTypeCode, AnnualMonthly = @AnnualMonthly, [Year] = @Year, " +
                    "FromMonth = @FromMonth, ToMonth = @ToMonth, FromDate = @FromDate, ToDate = @ToDate WHERE CandidacySetupCode = @CandidacySetupCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM CandidacySetup WHERE CandidacySetupCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
