using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SSTWebClients;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>The user's own settings as the audit log compares them, and the copy of the user to the client's other branches.</summary>
    public partial class SecurityUserRepository
    {
        /// <summary>The user with the favourite menus (table SecurityUserFavoriteMenu).</summary>
        public SecurityUserModel GetSecurityUserWithFavoriteMenusById(int securityUserCode)
        {
            SecurityUserModel user = GetById(securityUserCode);
            if (user == null)
                return null;
            using (var connection = new SqlConnection(ConnectionString))
            {
                user.UserFavoriteMenus = connection.Query<SecurityUserFavoriteMenuModel>(
                    "SELECT SecurityUserCode, SystemMenuCode, OrderNo FROM SecurityUserFavoriteMenu WHERE SecurityUserCode = @securityUserCode ORDER BY OrderNo",
                    new { securityUserCode }).ToList();
            }
            return user;
        }

        /// <summary>
        /// Writes the user's password, name, e-mail and state to the same user (by UserName) in every other branch of
        /// the client; the branches are read from the application database (user.AppConnectionString).
        /// </summary>
        public void UpdateUserToAllBranches(SecurityUserModel user, string clientCode, int selectedBranchId)
        {
            List<BranchModel> branches = new ErpClientRepository(user.AppConnectionString).GetBranchListByClientCode(clientCode);
            foreach (BranchModel branch in branches.Where(b => b.BranchId != selectedBranchId && !string.IsNullOrEmpty(b.BranchAppConnection)))
            {
                using (var connection = new SqlConnection(branch.BranchAppConnection))
                {
                    connection.Execute("UPDATE SecurityUser SET Password = @Password, Name = @Name, Arabic_Name = @Arabic_Name, Email = @Email, IsActive = @IsActive, " +
                        "IsGeneral = @IsGeneral WHERE UserName = @UserName", new { user.Password, user.Name, user.Arabic_Name, user.Email, user.IsActive, user.IsGeneral, user.UserName });
                }
            }
        }
    }
}
