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
    /// The sections (table Section), read with Dapper. The class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class SectionRepository : BaseRepository, IDisposable
    {
        public SectionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT s.SectionCode, s.Name, s.Arabic_Name, s.DepartmentCode, d.DivisionCode, v.LocationCode, s.ManagerCode FROM Section s " +
            "LEFT JOIN Department d ON d.DepartmentCode = s.DepartmentCode LEFT JOIN Division v ON v.DivisionCode = d.DivisionCode ";

        public List<SectionModel> GetAllSections()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SectionModel>(Select + "ORDER BY s.SectionCode").ToList();
            }
        }

        /// <summary>The sections of the location (all sections when no location is given).</summary>
        public List<SectionModel> GetSections(int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SectionModel>(Select + "WHERE @locationCode IS NULL OR v.LocationCode = @locationCode ORDER BY s.SectionCode", new { locationCode }).ToList();
            }
        }

        /// <summary>The sections whose code or name holds the filter text.</summary>
        public List<SectionModel> GetFilterAllSections(string filter)
        {
            return GetSectionsFilter(null, filter);
        }

        /// <summary>The sections of the location (all when none is given) whose code or name holds the filter text.</summary>
        public List<SectionModel> GetSectionsFilter(int? locationCode, string filter)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SectionModel>(Select + "WHERE (@locationCode IS NULL OR v.LocationCode = @locationCode) AND " +
                    "(@filter IS NULL OR s.SectionCode LIKE @filter OR s.Name LIKE @filter OR s.Arabic_Name LIKE @filter) ORDER BY s.SectionCode",
                    new { locationCode, filter = string.IsNullOrWhiteSpace(filter) ? null : "%" + filter.Trim() + "%" }).ToList();
            }
        }

        public SectionModel GetSectionByCode(string sectionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<SectionModel>(Select + "WHERE s.SectionCode = @sectionCode", new { sectionCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
