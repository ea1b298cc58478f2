using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;

namespace BLL.ConsolidatedDashboard
{
    /// <summary>
    /// The client's branches (table Branch of the application database), read with Dapper; names in the
    /// repository's language. The class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class BranchRepository
    {
        private readonly string _appConnectionString;
        private readonly int _clientCode;
        private readonly Languages _language;

        public BranchRepository(string appConnectionString, string clientCode, Languages language)
        {
            _appConnectionString = appConnectionString;
            _clientCode = Convert.ToInt32(clientCode);
            _language = language;
        }

        public List<BranchModel> GetAll()
        {
            using (var connection = new SqlConnection(_appConnectionString))
            {
                var branches = connection.Query<BranchModel>("SELECT * FROM Branch WHERE ClientCode = @clientCode ORDER BY BranchId", new { clientCode = _clientCode }).ToList();
                if (_language == Languages.Arabic)
                    branches.ForEach(p => p.Name = string.IsNullOrEmpty(p.NameAr) ? p.Name : p.NameAr);
                return branches;
            }
        }

        public BranchModel GetByBrancheId(int branchId)
        {
            return GetAll().FirstOrDefault(p => p.BranchId == branchId);
        }
    }
}
