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
    /// The LabelsName table on SQL Server (the customer's names for screen labels), read and written with
    /// Dapper. The labels are fixed: they are renamed, never added or removed.
    /// </summary>
    public class LabelsNameRepository : BaseRepository
    {
        public LabelsNameRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<LabelsNameModel> GetAllLabelsNames()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<LabelsNameModel>("SELECT LabelKey, Name, Arabic_Name FROM LabelsName ORDER BY LabelKey").ToList();
            }
        }

        public LabelsNameModel GetById(string labelKey)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<LabelsNameModel>("SELECT LabelKey, Name, Arabic_Name FROM LabelsName WHERE LabelKey = @labelKey",
                    new { labelKey });
            }
        }

        public void Edit(LabelsNameModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE LabelsName SET Name = @Name, Arabic_Name = @Arabic_Name WHERE LabelKey = @LabelKey", model);
            }
        }
    }
}
