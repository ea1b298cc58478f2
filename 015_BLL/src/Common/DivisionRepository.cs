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
    /// The divisions (table Division), read with Dapper. The class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class DivisionRepository : BaseRepository, IDisposable
    {
        public DivisionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT DivisionCode, Name, Arabic_Name, LocationCode FROM Division ";

        /// <summary>Every division, its code written before both its names.</summary>
        public List<DivisionModel> GetDivisionsWithCodes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<DivisionModel>("SELECT DivisionCode, DivisionCode + ' - ' + Name AS Name, DivisionCode + ' - ' + Arabic_Name AS Arabic_Name, LocationCode " +
                    "FROM Division ORDER BY DivisionCode").ToList();
            }
        }

        public DivisionModel GetDivisionByDivCode(string divisionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<DivisionModel>(Select + "WHERE DivisionCode = @divisionCode", new { divisionCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
