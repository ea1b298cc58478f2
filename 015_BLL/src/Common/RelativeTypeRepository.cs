using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Common
{
    /// <summary>The relative types (table RelativeTypes: wife, son, ...) the medical insurance requests name their family members by. PARTIAL.</summary>
    public partial class RelativeTypeRepository : BaseRepository
    {
        public RelativeTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>All relative types, in the order of their code.</summary>
        public List<RelativeTypesModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<RelativeTypesModel>(
                    "SELECT RelativeTypeCode, Serial, Name, Arabic_Name FROM RelativeTypes ORDER BY RelativeTypeCode").ToList();
            }
        }
    }
}
