using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>
    /// The decisions screen (DecisionController): a decision (AC_Decision) with the locations (AC_DecisionLocation) and
    /// authorities (AC_DecisionAuthority) it goes to and its files (AC_DecisionFile). The serial is per type, year and location;
    /// a draft has none.
    /// </summary>
    public partial class DecisionRepository
    {
        private string DecisionName(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        private string DecisionSelect =>
            "SELECT d.DecisionCode, d.DecisionTypeCode, d.DecisionSerial, d.DecisionYear, d.Subject, d.Details, d.DecisionDate, d.DecisionDateHijri, d.LocationCode, d.AuthorityCode, d.IsDraft, " +
            "d.CreatedBy, d.CreationDate, d.CreationDateHijri, d.ModifiedBy, d.ModificationDate, d.ModificationDateHijri, " + DecisionName("t") + " AS DecisionTypeName, " + DecisionName("a") + " AS AuthorityName, " +
            "CASE WHEN d.DecisionSerial IS NULL THEN NULL ELSE ISNULL(t.DecisionTypeSerial + '-', '') + d.DecisionSerial + '/' + CAST(d.DecisionYear AS NVARCHAR(4)) END AS DecisionEncode " +
            "FROM AC_Decision d LEFT JOIN AC_DecisionType t ON t.DecisionTypeCode = d.DecisionTypeCode LEFT JOIN Authority a ON a.AuthorityCode = d.AuthorityCode ";

        private const string DecisionColumns = "DecisionTypeCode = @DecisionTypeCode, DecisionSerial = @DecisionSerial, DecisionYear = @DecisionYear, Subject = @Subject, Details = @Details, " +
            "DecisionDate = @DecisionDate, DecisionDateHijri = @DecisionDateHijri, AuthorityCode = @AuthorityCode, IsDraft = @IsDraft";

        /// <summary>The decisions issued by the user's authorities, or sent to them (not drafts), in the location; newest first.</summary>
        public PagingResult<DecisionModel> GetDecisions(DecisionSearch search, PagingRequest paging)
        {
            if (search?.MyAuthoritiesIdz == null || search.MyAuthoritiesIdz.Count == 0)
                return new PagingResult<DecisionModel>();
            return AdminCommPaging.Page<DecisionModel>(ConnectionString, DecisionSelect +
                "WHERE (d.AuthorityCode IN @ids OR (d.IsDraft = 0 AND EXISTS (SELECT 1 FROM AC_DecisionAuthority da WHERE da.DecisionCode = d.DecisionCode AND da.AuthorityCode IN @ids))) " +
                "AND (@locationCode IS NULL OR d.LocationCode = @locationCode OR EXISTS (SELECT 1 FROM AC_DecisionLocation dl WHERE dl.DecisionCode = d.DecisionCode AND dl.LocationCode = @locationCode))",
                "DecisionCode DESC", new { ids = search.MyAuthoritiesIdz, locationCode = search.SrchLocationCode }, paging);
        }

        /// <summary>The given locations, those the decision goes to selected.</summary>
        public List<DecisionLocationModel> GetDecisionLocations(int? decisionCode, IEnumerable<int> locationCodes)
        {
            var codes = (locationCodes ?? Enumerable.Empty<int>()).ToList();
            if (codes.Count == 0)
                return new List<DecisionLocationModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<DecisionLocationModel>("SELECT @decisionCode AS DecisionCode, l.LocationCode, " + DecisionName("l") + " AS LocationName, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM AC_DecisionLocation dl WHERE dl.DecisionCode = @decisionCode AND dl.LocationCode = l.LocationCode) THEN 1 ELSE 0 END AS BIT) AS Selected " +
                    "FROM Location l WHERE l.LocationCode IN @codes ORDER BY l.LocationCode", new { decisionCode, codes }).ToList();
            }
        }

        /// <summary>The authorities of the given locations (else of the decision's), those the decision goes to selected.</summary>
        public List<DecisionAuthorityModel> GetDecisionAuthorities(int? decisionCode, List<DecisionLocationModel> locations)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var codes = locations != null && locations.Count > 0 ? locations.Select(p => p.LocationCode).ToList()
                    : connection.Query<int>("SELECT LocationCode FROM AC_DecisionLocation WHERE DecisionCode = @decisionCode", new { decisionCode }).ToList();
                if (codes.Count == 0)
                    return new List<DecisionAuthorityModel>();
                return connection.Query<DecisionAuthorityModel>("SELECT @decisionCode AS DecisionCode, a.AuthorityCode, " + DecisionName("a") + " AS AuthorityName, a.LocationCode, " + DecisionName("l") + " AS LocationName, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM AC_DecisionAuthority da WHERE da.DecisionCode = @decisionCode AND da.AuthorityCode = a.AuthorityCode) THEN 1 ELSE 0 END AS BIT) AS Selected " +
                    "FROM Authority a LEFT JOIN Location l ON l.LocationCode = a.LocationCode WHERE a.LocationCode IN @codes ORDER BY a.LocationCode, a.AuthorityCode", new { decisionCode, codes }).ToList();
            }
        }

        /// <summary>The decision with its locations, authorities and files; null when there is none.</summary>
        public DecisionModel GetById(int decisionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<DecisionModel>(DecisionSelect + "WHERE d.DecisionCode = @decisionCode", new { decisionCode });
                if (model == null)
                    return null;
                model.DecisionLocations = connection.Query<DecisionLocationModel>("SELECT dl.DecisionCode, dl.LocationCode, " + DecisionName("l") + " AS LocationName, CAST(1 AS BIT) AS Selected " +
                    "FROM AC_DecisionLocation dl LEFT JOIN Location l ON l.LocationCode = dl.LocationCode WHERE dl.DecisionCode = @decisionCode ORDER BY dl.LocationCode", new { decisionCode }).ToList();
                model.DecisionAuthorities = connection.Query<DecisionAuthorityModel>("SELECT da.DecisionCode, da.AuthorityCode, " + DecisionName("a") + " AS AuthorityName, a.LocationCode, CAST(1 AS BIT) AS Selected " +
                    "FROM AC_DecisionAuthority da LEFT JOIN Authority a ON a.AuthorityCode = da.AuthorityCode WHERE da.DecisionCode = @decisionCode ORDER BY da.AuthorityCode", new { decisionCode }).ToList();
                model.DecisionFiles = connection.Query<DecisionFileModel>("SELECT DecisionCode, FilePath FROM AC_DecisionFile WHERE DecisionCode = @decisionCode ORDER BY DecisionFileCode", new { decisionCode }).ToList();
                return model;
            }
        }

        public DecisionModel GetDecisionForLog(int decisionCode) => GetById(decisionCode);

        public DecisionModel GetDecisionDetail(int decisionCode) => GetById(decisionCode);

        public DecisionModel GetDecisionMinDetail(int decisionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<DecisionModel>(DecisionSelect + "WHERE d.DecisionCode = @decisionCode", new { decisionCode });
        }

        /// <summary>True when another issued decision of the type, year and location has the serial.</summary>
        public bool IsDecisionSerialExist(DecisionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_Decision WHERE IsDraft = 0 AND DecisionSerial = @DecisionSerial AND DecisionTypeCode = @DecisionTypeCode AND DecisionYear = @DecisionYear " +
                    "AND (LocationCode = @LocationCode OR (LocationCode IS NULL AND @LocationCode IS NULL)) AND (@DecisionCode IS NULL OR DecisionCode <> @DecisionCode)", model) > 0;
            }
        }

        /// <summary>The next serial of the type, year and location: one above the largest numeric serial issued.</summary>
        public string GetNextDecisionSerial(int decisionTypeCode, byte decisionYear, int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var serials = connection.Query<string>("SELECT DecisionSerial FROM AC_Decision WHERE IsDraft = 0 AND DecisionTypeCode = @decisionTypeCode AND DecisionYear = @decisionYear " +
                    "AND (LocationCode = @locationCode OR (LocationCode IS NULL AND @locationCode IS NULL))", new { decisionTypeCode, decisionYear, locationCode });
                return (serials.Select(s => int.TryParse(s, out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString();
            }
        }

        /// <summary>Adds the decision with its locations, authorities and files; OperationResult is 1 when added.</summary>
        public int Add(DecisionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO AC_Decision (DecisionTypeCode, DecisionSerial, DecisionYear, Subject, Details, DecisionDate, DecisionDateHijri, LocationCode, AuthorityCode, IsDraft, CreatedBy, CreationDate, CreationDateHijri) " +
                    "VALUES (@DecisionTypeCode, @DecisionSerial, @DecisionYear, @Subject, @Details, @DecisionDate, @DecisionDateHijri, @LocationCode, @AuthorityCode, @IsDraft, @CreatedBy, @CreationDate, @CreationDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                model.DecisionCode = code;
                SaveDecisionChildren(connection, model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        /// <summary>Changes the decision (not its issuing location or creator); OperationResult is the rows changed.</summary>
        public void Edit(DecisionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_Decision SET " + DecisionColumns + ", ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri " +
                    "WHERE DecisionCode = @DecisionCode", model);
            }
        }

        /// <summary>Writes the edited decision's locations, authorities and files again; OperationResult is 1.</summary>
        public void AddTransactionAgain(DecisionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                SaveDecisionChildren(connection, model);
                OperationResult = 1;
            }
        }

        /// <summary>Deletes the decision with its locations, authorities and files; OperationResult is the decisions deleted.</summary>
        public void Delete(int decisionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                DeleteDecisionChildren(connection, decisionCode);
                OperationResult = connection.Execute("DELETE FROM AC_Decision WHERE DecisionCode = @decisionCode", new { decisionCode });
            }
        }

        private static void DeleteDecisionChildren(SqlConnection connection, int decisionCode)
        {
            foreach (var table in new[] { "AC_DecisionLocation", "AC_DecisionAuthority", "AC_DecisionFile" })
                connection.Execute("DELETE FROM " + table + " WHERE DecisionCode = @decisionCode", new { decisionCode });
        }

        private static void SaveDecisionChildren(SqlConnection connection, DecisionModel model)
        {
            int decisionCode = model.DecisionCode.GetValueOrDefault();
            DeleteDecisionChildren(connection, decisionCode);
            foreach (var locationCode in (model.DecisionLocations ?? new List<DecisionLocationModel>()).Select(p => p.LocationCode).Distinct())
                connection.Execute("INSERT INTO AC_DecisionLocation (DecisionCode, LocationCode) VALUES (@decisionCode, @locationCode)", new { decisionCode, locationCode });
            foreach (var authorityCode in (model.DecisionAuthorities ?? new List<DecisionAuthorityModel>()).Select(p => p.AuthorityCode).Distinct())
                connection.Execute("INSERT INTO AC_DecisionAuthority (DecisionCode, AuthorityCode) VALUES (@decisionCode, @authorityCode)", new { decisionCode, authorityCode });
            foreach (var filePath in (model.DecisionFiles ?? new List<DecisionFileModel>()).Select(p => p.FilePath).Where(p => !string.IsNullOrEmpty(p)).Distinct())
                connection.Execute("INSERT INTO AC_DecisionFile (DecisionCode, FilePath) VALUES (@decisionCode, @filePath)", new { decisionCode, filePath });
        }
    }
}
