using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;

namespace BLL.Recruitment.Services
{
    /// <summary>
    /// One section of a candidate's profile (certificates, contacts, references, ...): the rows of one table of the signed-in
    /// branch's database, each keyed by its own code and holding the candidate's RecruitEmployeeCode, read and written with Dapper.
    /// OperationResult is the number of rows the last Save or Remove wrote.
    /// </summary>
    public abstract class RecruitEmployeeSectionService<TModel> where TModel : class
    {
        private readonly string _table;
        private readonly string _key;
        private readonly string[] _columns;

        protected RecruitEmployeeSectionService(string table, string key, params string[] columns)
        {
            _table = table;
            _key = key;
            _columns = columns;
        }

        public int OperationResult { get; protected set; }

        protected static string ConnectionString => AppBranchProperties.BranchAppConnection;

        /// <summary>The candidate's rows, oldest first.</summary>
        public List<TModel> GetAll(Languages language, int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TModel>("SELECT * FROM [" + _table + "] WHERE RecruitEmployeeCode = @employeeCode ORDER BY [" + _key + "]",
                    new { employeeCode }).ToList();
            }
        }

        public TModel GetById(int id, Languages language)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TModel>("SELECT * FROM [" + _table + "] WHERE [" + _key + "] = @id", new { id });
            }
        }

        /// <summary>Adds the row when the model has no code yet (the model then gets the new code), else updates it.</summary>
        public virtual void Save(TModel model)
        {
            var keyProperty = typeof(TModel).GetProperty(_key);
            var code = keyProperty.GetValue(model);
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (code == null)
                {
                    var newCode = connection.ExecuteScalar<int?>("INSERT INTO [" + _table + "] (" + string.Join(", ", _columns.Select(c => "[" + c + "]")) +
                        ") OUTPUT INSERTED.[" + _key + "] VALUES (" + string.Join(", ", _columns.Select(c => "@" + c)) + ")", model);
                    keyProperty.SetValue(model, newCode);
                    OperationResult = newCode.HasValue ? 1 : 0;
                }
                else
                {
                    OperationResult = connection.Execute("UPDATE [" + _table + "] SET " + string.Join(", ", _columns.Select(c => "[" + c + "] = @" + c)) +
                        " WHERE [" + _key + "] = @" + _key, model);
                }
            }
        }

        public void Remove(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM [" + _table + "] WHERE [" + _key + "] = @id", new { id });
            }
        }
    }
}
