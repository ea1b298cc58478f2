using System;
using System.Data.SqlClient;
using Dapper;
using BLL.Base;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>A section's manpower budget (table Budget, column Budget: the posts budgeted) and the posts filled (its active
    /// employees). Partial: an area adds its own members in its own file.</summary>
    public partial class BudgetRepository : BaseRepository, IDisposable
    {
        public BudgetRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public int? GetBudgetBySection(string sectionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT SUM(Budget) FROM Budget WHERE SectionCode = @sectionCode", new { sectionCode });
            }
        }

        public int? GetActualBySection(string sectionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT COUNT(1) FROM Employee WHERE Active = 1 AND SectionCode = @sectionCode", new { sectionCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
