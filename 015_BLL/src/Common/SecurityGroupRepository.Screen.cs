using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.Common
{
    /// <summary>
    /// The security group screen's members: the groups a page at a time, their save and delete, and the checks
    /// on the default group and on a level and general type already taken.
    /// </summary>
    public partial class SecurityGroupRepository
    {
        private const string AtOrBelowUser = "g.SecurityLevel <= (SELECT ug.SecurityLevel FROM SecurityUser u INNER JOIN SecurityGroup ug ON ug.SecurityGroupCode = u.SecurityGroupCode " +
            "WHERE u.SecurityUserCode = @userCode)";

        /// <summary>
        /// The groups at or below the rank of the user's own group, those whose name holds the quick search text
        /// when it is on, a page at a time.
        /// </summary>
        public PagingResult<SecurityGroupModel> GetAll(QuickSearchModel search, int userCode, PagingRequest paging)
        {
            bool quick = search != null && search.IsQuickSearch && !string.IsNullOrWhiteSpace(search.SrchQuickSearch);
            string where = "WHERE " + AtOrBelowUser + (quick ? " AND (g.Name LIKE @text OR g.Arabic_Name LIKE @text)" : string.Empty) + " ";
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { userCode, text = "%" + (search?.SrchQuickSearch ?? string.Empty).Trim() + "%", skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<SecurityGroupModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityGroup g " + where, parameters),
                    Items = connection.Query<SecurityGroupModel>(Select + where + "ORDER BY g.SecurityGroupCode OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        public List<SecurityGroupModel> GetSecurityGroups(int userCode)
        {
            return GetAll(userCode);
        }

        /// <summary>
        /// True when another group is the default group already.
        /// </summary>
        public bool CheckDefaultGroup(SecurityGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityGroup WHERE IsDefault = 1 AND SecurityGroupCode <> ISNULL(@SecurityGroupCode, 0)", model) > 0;
            }
        }

        /// <summary>
        /// True when another group has the same level and general type.
        /// </summary>
        public bool CheckDuplicatedSecurityGroupLevelAndGenralType(SecurityGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM SecurityGroup WHERE SecurityLevel = @SecurityLevel AND ISNULL(GeneralType, 0) = ISNULL(@GeneralType, 0) AND SecurityGroupCode <> ISNULL(@SecurityGroupCode, 0)",
                    model) > 0;
            }
        }

        public int Add(SecurityGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO SecurityGroup (Name, Arabic_Name, SecurityLevel, GeneralType, IsDefault, IsEditable) VALUES (@Name, @Arabic_Name, @SecurityLevel, @GeneralType, @IsDefault, 1); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(SecurityGroupModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE SecurityGroup SET Name = @Name, Arabic_Name = @Arabic_Name, SecurityLevel = @SecurityLevel, GeneralType = @GeneralType, IsDefault = @IsDefault " +
                    "WHERE SecurityGroupCode = @SecurityGroupCode", model);
            }
        }

        /// <summary>
        /// Deletes the group with its privileges; OperationResult is -1 while users belong to it and -2 for the
        /// default group, and then nothing is deleted.
        /// </summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityUser WHERE SecurityGroupCode = @id", new { id }) > 0) { OperationResult = -1; return; }
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityGroup WHERE SecurityGroupCode = @id AND IsDefault = 1", new { id }) > 0) { OperationResult = -2; return; }
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM SecurityGroupDetail WHERE SecurityGroupID = @id", new { id }, transaction);
                    OperationResult = connection.Execute("DELETE FROM SecurityGroup WHERE SecurityGroupCode = @id", new { id }, transaction);
                    transaction.Commit();
                }
            }
        }
    }
}
