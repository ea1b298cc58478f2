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
    /// The regions grouping the fingerprint areas (table FingerAreaRegion). OperationResult: 1 done, 0 nothing changed,
    /// -1 (delete) the region is used by a fingerprint area, -2 failed.
    /// </summary>
    public partial class FingerAreaRegionRepository : BaseRepository, IDisposable
    {
        public FingerAreaRegionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string SelectRegion = "SELECT FingerAreaRegionCode, Name, Arabic_Name, CreatedBy, CreationDate, ModifiedBy, ModificationDate FROM FingerAreaRegion ";

        public List<FingerAreaRegionModel> GetAll() => GetAll(null);

        /// <summary>The regions whose name holds the quick search text (all when none).</summary>
        public List<FingerAreaRegionModel> GetAll(FingerAreaProjectsSerchModel search)
        {
            var text = search?.SrchQuickSearch?.Trim();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<FingerAreaRegionModel>(SelectRegion + (string.IsNullOrEmpty(text) ? "" : "WHERE Name LIKE @text OR Arabic_Name LIKE @text ") +
                    "ORDER BY FingerAreaRegionCode", new { text = "%" + text + "%" }).ToList();
            }
        }

        public FingerAreaRegionModel GetById(int fingerAreaRegionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<FingerAreaRegionModel>(SelectRegion + "WHERE FingerAreaRegionCode = @fingerAreaRegionCode", new { fingerAreaRegionCode });
            }
        }

        /// <summary>Inserts the region and answers its new code.</summary>
        public int Add(FingerAreaRegionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO FingerAreaRegion (Name, Arabic_Name, CreatedBy, CreationDate) " +
                    "VALUES (@Name, @Arabic_Name, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                OperationResult = code > 0 ? 1 : -2;
                return code;
            }
        }

        public void Edit(FingerAreaRegionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE FingerAreaRegion SET Name = @Name, Arabic_Name = @Arabic_Name, ModifiedBy = @ModifiedBy, " +
                    "ModificationDate = @ModificationDate WHERE FingerAreaRegionCode = @FingerAreaRegionCode", model);
            }
        }

        public void Delete(int fingerAreaRegionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(*) FROM FingerArea WHERE FingerAreaRegionCode = @fingerAreaRegionCode", new { fingerAreaRegionCode }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute("DELETE FROM FingerAreaRegion WHERE FingerAreaRegionCode = @fingerAreaRegionCode", new { fingerAreaRegionCode });
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The units of the fingerprint-area projects (table FingerAreaUnit). OperationResult: rows changed, -2 failed.</summary>
    public partial class FingerAreaUnitRepository : BaseRepository, IDisposable
    {
        public FingerAreaUnitRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string SelectUnit =>
            "SELECT u.FingerAreaUnitCode, u.FingerAreaProjectCode, " + (LanguageId == Languages.Arabic ? "p.Arabic_Name" : "p.Name") + " AS FingerAreaProjectName, " +
            "u.UnitNumber, u.Name, u.Arabic_Name, u.CreatedBy, u.CreationDate, u.ModifiedBy, u.ModificationDate " +
            "FROM FingerAreaUnit u LEFT JOIN FingerAreaProjects p ON p.FingerAreaProjectsCode = u.FingerAreaProjectCode ";

        public List<FingerAreaUnitModel> GetAllByProjectCode(int fingerAreaProjectCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<FingerAreaUnitModel>(SelectUnit + "WHERE u.FingerAreaProjectCode = @fingerAreaProjectCode ORDER BY u.UnitNumber",
                    new { fingerAreaProjectCode }).ToList();
            }
        }

        public FingerAreaUnitModel GetById(int fingerAreaUnitCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<FingerAreaUnitModel>(SelectUnit + "WHERE u.FingerAreaUnitCode = @fingerAreaUnitCode", new { fingerAreaUnitCode });
            }
        }

        /// <summary>Inserts the unit and answers its new code.</summary>
        public int Add(FingerAreaUnitModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO FingerAreaUnit (FingerAreaProjectCode, UnitNumber, Name, Arabic_Name, CreatedBy, CreationDate) " +
                    "VALUES (@FingerAreaProjectCode, @UnitNumber, @Name, @Arabic_Name, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                OperationResult = code > 0 ? 1 : -2;
                return code;
            }
        }

        public void Edit(FingerAreaUnitModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE FingerAreaUnit SET UnitNumber = @UnitNumber, Name = @Name, Arabic_Name = @Arabic_Name, ModifiedBy = @ModifiedBy, " +
                    "ModificationDate = @ModificationDate WHERE FingerAreaUnitCode = @FingerAreaUnitCode", model);
            }
        }

        public void Delete(int fingerAreaUnitCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM FingerAreaUnit WHERE FingerAreaUnitCode = @fingerAreaUnitCode", new { fingerAreaUnitCode });
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The fingerprint-area projects (table FingerAreaProjects), read for their units.</summary>
    public partial class FingerAreaProjectRepository : BaseRepository
    {
        public FingerAreaProjectRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public FingerAreaProjectsModel GetById(int fingerAreaProjectsCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<FingerAreaProjectsModel>("SELECT FingerAreaProjectsCode, FingerAreaCode, Name, Arabic_Name FROM FingerAreaProjects " +
                    "WHERE FingerAreaProjectsCode = @fingerAreaProjectsCode", new { fingerAreaProjectsCode }) ?? new FingerAreaProjectsModel();
            }
        }

        /// <summary>True when another unit of the same project has the unit's number.</summary>
        public bool IsFingerAreaUnitsCodeExist(FingerAreaUnitModel unit)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM FingerAreaUnit WHERE FingerAreaProjectCode = @FingerAreaProjectCode AND UnitNumber = @UnitNumber " +
                    "AND (@FingerAreaUnitCode IS NULL OR FingerAreaUnitCode <> @FingerAreaUnitCode)", unit) > 0;
            }
        }
    }
}
