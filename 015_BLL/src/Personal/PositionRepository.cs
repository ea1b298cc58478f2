using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>
    /// The positions (table Position), read with Dapper. The class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class PositionRepository : BaseRepository, IDisposable
    {
        public PositionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT PositionCode, Name, Arabic_Name, MinimumSalary, MaximumSalary, LevelCode FROM Position ";

        public List<PositionModel> GetAllPositions()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PositionModel>(Select + "ORDER BY PositionCode").ToList();
            }
        }

        public PositionModel GetById(string positionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<PositionModel>(Select + "WHERE PositionCode = @positionCode", new { positionCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
