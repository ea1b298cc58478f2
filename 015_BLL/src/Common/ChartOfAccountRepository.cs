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
    /// The accounting chart (table ChartOfAccount: IntAccountCode, IntMyFather, IntLevelNo, Name, Arabic_Name), with Dapper,
    /// for the chart's tree of the supplier and customer screens.
    /// </summary>
    public partial class ChartOfAccountRepository : BaseRepository, IDisposable
    {
        private const string Select = "SELECT IntAccountCode, IntMyFather, IntLevelNo AS Level, Name, Arabic_Name FROM ChartOfAccount ";

        public ChartOfAccountRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The account of this code (the tree's root is loaded this way).</summary>
        public List<ChartOfAccountModel> GetChartOfAccountByCode(int accountCode)
        {
            return Query("WHERE IntAccountCode = @accountCode", new { accountCode });
        }

        /// <summary>The accounts under this one.</summary>
        public List<ChartOfAccountModel> GetChartOfAccountByParent(int parentCode)
        {
            return Query("WHERE IntMyFather = @parentCode", new { parentCode });
        }

        /// <summary>The accounts of a level of the chart.</summary>
        public List<ChartOfAccountModel> GetChartOfAccount(short levelNo)
        {
            return Query("WHERE IntLevelNo = @levelNo", new { levelNo });
        }

        private List<ChartOfAccountModel> Query(string where, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ChartOfAccountModel>(Select + where + " ORDER BY IntAccountCode", parameters).ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
