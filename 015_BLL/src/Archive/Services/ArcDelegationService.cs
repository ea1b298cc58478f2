using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Archive;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.Archive.Services
{
    /// <summary>
    /// The archive delegations (table Arc_Delegation: a user lets DelegatorUserCode work on his archive from FromDate to ToDate)
    /// of the signed-in user's branch database, with the users' names from SecurityUser.
    /// </summary>
    public class ArcDelegationService : IArcDelegationService
    {
        public int OperationResult { get; private set; }

        private const string Select =
            "SELECT d.DelegationId, d.UserCode, d.DelegatorUserCode, d.FromDate, d.ToDate, u.UserName, g.UserName AS DelegatorUserName, " +
            "d.CreationDate, d.CreatedBy, d.ModificationDate, d.ModifiedBy FROM Arc_Delegation d " +
            "LEFT JOIN SecurityUser u ON u.SecurityUserCode = d.UserCode LEFT JOIN SecurityUser g ON g.SecurityUserCode = d.DelegatorUserCode ";

        public PagingResult<Arc_DelegationModel> GetArcDelegation(Languages language, ArcDelegationSearch search)
        {
            var where = "WHERE (@user IS NULL OR d.UserCode = @user) AND (@text IS NULL OR u.UserName LIKE @text OR g.UserName LIKE @text) ";
            var parameters = new DynamicParameters();
            parameters.Add("user", search?.SrchUserCode);
            parameters.Add("text", string.IsNullOrWhiteSpace(search?.SrchQuickSearch) ? null : "%" + search.SrchQuickSearch.Trim() + "%");
            var paging = search?.PagingRequest;
            var allowed = new[] { "DelegationId", "UserName", "DelegatorUserName", "FromDate", "ToDate" };
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(s => s != null && allowed.Contains(s.ColumnName))
                .Select(s => s.ColumnName + (s.SortDirection == SortDirection.Descending ? " DESC" : "")).ToList();
            var sql = "SELECT * FROM (" + Select + where + ") x ORDER BY " + (sorts.Any() ? string.Join(", ", sorts) : "DelegationId DESC");
            if (paging != null && paging.PageSize > 0)
            {
                sql += " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
                parameters.Add("skip", (System.Math.Max(paging.Page, 1) - 1) * paging.PageSize);
                parameters.Add("take", paging.PageSize);
            }
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return new PagingResult<Arc_DelegationModel>
                {
                    Items = connection.Query<Arc_DelegationModel>(sql, parameters).ToList(),
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Arc_Delegation d LEFT JOIN SecurityUser u ON u.SecurityUserCode = d.UserCode " +
                        "LEFT JOIN SecurityUser g ON g.SecurityUserCode = d.DelegatorUserCode " + where, parameters)
                };
            }
        }

        public Arc_DelegationModel GetById(int id, Languages language)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.QueryFirstOrDefault<Arc_DelegationModel>(Select + "WHERE d.DelegationId = @id", new { id });
            }
        }

        /// <summary>
        /// Adds or updates the delegation; OperationResult is -1 (nothing written) when the user already delegates to the same
        /// user in another row, else the rows written.
        /// </summary>
        public void Save(Arc_DelegationModel model)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                var exists = connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM Arc_Delegation WHERE UserCode = @UserCode AND DelegatorUserCode = @DelegatorUserCode " +
                    "AND (@DelegationId IS NULL OR DelegationId <> @DelegationId)", model) > 0;
                if (exists)
                {
                    OperationResult = -1;
                    return;
                }
                if (model.DelegationId == null)
                {
                    model.DelegationId = connection.ExecuteScalar<int?>(
                        "INSERT INTO Arc_Delegation (UserCode, DelegatorUserCode, FromDate, ToDate, CreationDate, CreatedBy) " +
                        "VALUES (@UserCode, @DelegatorUserCode, @FromDate, @ToDate, @CreationDate, @CreatedBy); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                    OperationResult = model.DelegationId.HasValue ? 1 : 0;
                }
                else
                {
                    OperationResult = connection.Execute(
                        "UPDATE Arc_Delegation SET UserCode = @UserCode, DelegatorUserCode = @DelegatorUserCode, FromDate = @FromDate, ToDate = @ToDate, " +
                        "ModificationDate = @ModificationDate, ModifiedBy = @ModifiedBy WHERE DelegationId = @DelegationId", model);
                }
            }
        }

        public void Remove(int id)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                OperationResult = connection.Execute("DELETE FROM Arc_Delegation WHERE DelegationId = @id", new { id });
            }
        }

        /// <summary>True when the user has delegated his archive to delegatorUserCode.</summary>
        public bool checkIsDelegator(int userCode, int delegatorUserCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Arc_Delegation WHERE UserCode = @userCode AND DelegatorUserCode = @delegatorUserCode",
                    new { userCode, delegatorUserCode }) > 0;
            }
        }
    }
}
