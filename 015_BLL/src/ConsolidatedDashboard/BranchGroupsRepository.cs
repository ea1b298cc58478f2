using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.ConsolidatedDashboard;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// The client's groups of branches (table BranchGroup of the application database: BranchGroupCode, ClientCode, Name,
    /// Arabic_Name), with Dapper; DisplayName is the name in the repository's language.
    /// </summary>
    public partial class BranchGroupsRepository
    {
        private readonly string _appConnectionString;
        private readonly int _clientCode;
        private readonly Languages _language;

        public BranchGroupsRepository(string appConnectionString, string clientCode, Languages language)
        {
            _appConnectionString = appConnectionString;
            _clientCode = Convert.ToInt32(clientCode);
            _language = language;
        }

        private string Select =>
            "SELECT BranchGroupCode, Name, Arabic_Name, " + (_language == Languages.Arabic ? "Arabic_Name" : "Name") + " AS DisplayName FROM BranchGroup WHERE ClientCode = @clientCode ";

        public List<BranchGroupModel> GetAll()
        {
            using (var connection = new SqlConnection(_appConnectionString))
            {
                return connection.Query<BranchGroupModel>(Select + "ORDER BY BranchGroupCode", new { clientCode = _clientCode }).ToList();
            }
        }

        public BranchGroupModel GetById(int id)
        {
            using (var connection = new SqlConnection(_appConnectionString))
            {
                return connection.QueryFirstOrDefault<BranchGroupModel>(Select + "AND BranchGroupCode = @id", new { clientCode = _clientCode, id });
            }
        }

        /// <summary>Adds the group (no code yet) or edits it; the number of rows saved.</summary>
        public int Save(BranchGroupModel model)
        {
            using (var connection = new SqlConnection(_appConnectionString))
            {
                var parameters = new { clientCode = _clientCode, model.BranchGroupCode, model.Name, model.Arabic_Name };
                if (model.BranchGroupCode.HasValue)
                    return connection.Execute("UPDATE BranchGroup SET Name = @Name, Arabic_Name = @Arabic_Name WHERE BranchGroupCode = @BranchGroupCode AND ClientCode = @clientCode", parameters);
                return connection.Execute("INSERT INTO BranchGroup (ClientCode, Name, Arabic_Name) VALUES (@clientCode, @Name, @Arabic_Name)", parameters);
            }
        }

        /// <summary>Deletes the group; the number of rows deleted (0 when no code is given).</summary>
        public int Delete(int? id)
        {
            if (!id.HasValue)
                return 0;
            using (var connection = new SqlConnection(_appConnectionString))
            {
                return connection.Execute("DELETE FROM BranchGroup WHERE BranchGroupCode = @id AND ClientCode = @clientCode", new { id, clientCode = _clientCode });
            }
        }
    }
}
