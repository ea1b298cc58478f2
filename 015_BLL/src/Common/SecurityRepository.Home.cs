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
    /// What the home page and the user's own settings read and write: language, skin, authorities (tables
    /// SecurityUserAuthority and Authority), the default page of each main menu (SecurityUserDefaultMenu), the
    /// favourite menus (SecurityUserFavoriteMenu), the e-mail notifications (SecurityUserEmailNotification) and the
    /// password change.
    /// </summary>
    public partial class SecurityRepository
    {
        private string AuthoritySelect =>
            "SELECT a.AuthorityCode, a.AuthorityKind, " + (LanguageId == Languages.Arabic ? "a.Arabic_Name" : "a.Name") + " AS AuthorityName, a.LocationCode, a.AuthoritySerial FROM Authority a ";

        /// <summary>True while the user has signed in successfully at most once (the sign-in being made now).</summary>
        public bool IsFirstLogin(string userName)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityLoginLog l INNER JOIN SecurityUser u ON u.SecurityUserCode = l.SecurityUserCode " +
                    "WHERE u.UserName = @userName AND l.IsSuccess = 1", new { userName }) <= 1;
            }
        }

        /// <summary>True when the user holds a privilege of the menu and none of the menu's modules is unlicensed.</summary>
        public bool CheckPrivilegeByMenuCode(int userCode, int? systemMenuCode, Dictionary<SystemModules, bool> modulesLicenses)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                bool held = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityPrivilege p WHERE p.SystemMenuCode = @systemMenuCode AND p.ID IN (" + UserPrivilegeIds + ")",
                    new { userCode, systemMenuCode }) > 0;
                if (!held)
                    return false;
                List<int> modules = connection.Query<int>("SELECT AppModuleCode FROM SystemMenuModule WHERE SystemMenuCode = @systemMenuCode", new { systemMenuCode }).ToList();
                foreach (int module in modules)
                {
                    if (Enum.TryParse(((AppModule)module).ToString(), out SystemModules systemModule) && modulesLicenses != null
                        && modulesLicenses.TryGetValue(systemModule, out bool licensed) && !licensed)
                        return false;
                }
                return true;
            }
        }

        public void ChangeLanguage(int userCode, string lang)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE SecurityUser SET Lang = @lang WHERE SecurityUserCode = @userCode", new { lang, userCode });
            }
        }

        public void ChangeSkin(int userCode, string skin)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE SecurityUser SET Skin = @skin WHERE SecurityUserCode = @userCode", new { skin, userCode });
            }
        }

        /// <summary>The authority chosen by the user, as the list the session keeps.</summary>
        public List<UserAuthorityModel> GetUserAuthority(int authorityCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserAuthorityModel>(AuthoritySelect + "WHERE a.AuthorityCode = @authorityCode", new { authorityCode }).ToList();
            }
        }

        /// <summary>Every authority given to the user in the location.</summary>
        public List<UserAuthorityModel> GetUserAuthorityLst(int userCode, int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserAuthorityModel>(AuthoritySelect + "INNER JOIN SecurityUserAuthority ua ON ua.AuthorityCode = a.AuthorityCode " +
                    "WHERE ua.SecurityUserCode = @userCode AND a.LocationCode = @locationCode ORDER BY a.AuthorityCode", new { userCode, locationCode }).ToList();
            }
        }

        /// <summary>The user's authorities in the location, or null when the user has none there.</summary>
        public List<UserAuthorityModel> GetUserAuthoritiesByLocation(int userCode, int? locationCode)
        {
            List<UserAuthorityModel> authorities = GetUserAuthorityLst(userCode, locationCode);
            return authorities.Count == 0 ? null : authorities;
        }

        /// <summary>The page the user opens first under the main menu; 0 when none is set.</summary>
        public int? GetDefaultForParentMenuForUser(int userCode, int mainMenuCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT DefaultMenuCode FROM SecurityUserDefaultMenu WHERE SecurityUserCode = @userCode AND ParentMenuCode = @mainMenuCode",
                    new { userCode, mainMenuCode }) ?? 0;
            }
        }

        /// <summary>
        /// Changes the user's password. OperationResult: 1 done, -1 old password wrong, -2 new equals old, -3 no digit,
        /// -4 no letter, -5 no symbol, -6 shorter than passwordCount (each rule as the SecurityPassword* settings ask).
        /// A reset (isReset) does not ask for the old password; the caller copies the user to the other branches.
        /// </summary>
        public void ChangePassword(ChangePasswordModel model, string appConnectionString, out int passwordCount, bool isReset)
        {
            passwordCount = 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                Dictionary<string, string> settings = connection.Query("SELECT ConfigKey, ConfigValue FROM ConfigParameter WHERE ConfigKey IN @keys",
                        new { keys = new[] { "SecurityPasswordCount", "SecurityPasswordCharacters", "SecurityPasswordSymbols", "SecurityPasswordNumber" } })
                    .ToDictionary(r => (string)r.ConfigKey, r => (string)r.ConfigValue);
                string stored = connection.ExecuteScalar<string>("SELECT Password FROM SecurityUser WHERE SecurityUserCode = @SecurityUserCode", new { model.SecurityUserCode });
                string password = model.Password ?? string.Empty;
                settings.TryGetValue("SecurityPasswordCount", out string count);
                int.TryParse(count, out passwordCount);

                if (!isReset && (stored == null || !EncryptionManager.Verify(model.OldPassword ?? string.Empty, stored)))
                    OperationResult = -1;
                else if (password == model.OldPassword)
                    OperationResult = -2;
                else if (IsOn(settings, "SecurityPasswordNumber") && !password.Any(char.IsDigit))
                    OperationResult = -3;
                else if (IsOn(settings, "SecurityPasswordCharacters") && !password.Any(char.IsLetter))
                    OperationResult = -4;
                else if (IsOn(settings, "SecurityPasswordSymbols") && password.All(char.IsLetterOrDigit))
                    OperationResult = -5;
                else if (password.Length < passwordCount)
                    OperationResult = -6;
                else
                {
                    string encrypted = EncryptionManager.Encrypt(password);
                    OperationResult = connection.Execute("UPDATE SecurityUser SET Password = @encrypted, IsGeneral = 0 WHERE SecurityUserCode = @SecurityUserCode",
                        new { encrypted, model.SecurityUserCode });
                }
            }
        }

        private static bool IsOn(Dictionary<string, string> settings, string key)
        {
            return settings.TryGetValue(key, out string value) && bool.TryParse(value, out bool on) && on;
        }

        public UserSettingsModel GetUserSettings(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                UserSettingsModel model = connection.QueryFirstOrDefault<UserSettingsModel>("SELECT SecurityUserCode, DefaultMenuCode FROM SecurityUser WHERE SecurityUserCode = @userCode",
                    new { userCode }) ?? new UserSettingsModel { SecurityUserCode = userCode };
                model.UserFavoriteMenus = GetUserFavoriteMenus(userCode);
                model.UserEmailNotifications = connection.Query<SecurityUserEmailNotificationModel>(
                    "SELECT SecurityUserCode, EmailTemplateTypeCode FROM SecurityUserEmailNotification WHERE SecurityUserCode = @userCode", new { userCode }).ToList();
                return model;
            }
        }

        /// <summary>The employee's sex (Employee.Sex: true man, false woman), null when unknown.</summary>
        public bool? GetSex(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<bool?>("SELECT Sex FROM Employee WHERE EmployeeCode = @employeeCode", new { employeeCode });
            }
        }

        /// <summary>The main menus under which the user may open at least one page.</summary>
        public List<SystemMenuModel> GetSystemMenusContainSupMenueForUser(int userCode)
        {
            return QueryMenus("WHERE m.ParentID IS NULL AND EXISTS (SELECT 1 FROM SystemMenu s INNER JOIN SecurityPrivilege p ON p.SystemMenuCode = s.SystemMenuCode " +
                "WHERE s.ParentID = m.SystemMenuCode AND s.ActionName IS NOT NULL AND p.ID IN (" + UserPrivilegeIds + "))", new { userCode });
        }

        public List<SecurityUserDefaultMenuModel> GetDefaultPagesForParentMenu(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserDefaultMenuModel>("SELECT SecurityUserCode, ParentMenuCode, DefaultMenuCode FROM SecurityUserDefaultMenu WHERE SecurityUserCode = @userCode",
                    new { userCode }).ToList();
            }
        }

        /// <summary>The pages (menus with an action) whose screen privilege the user holds.</summary>
        public List<SystemMenuModel> GetSystemMenusForUser(int userCode)
        {
            return QueryMenus("WHERE m.ActionName IS NOT NULL AND EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.SystemMenuCode = m.SystemMenuCode AND p.PrivilegeType = 1 " +
                "AND p.ID IN (" + UserPrivilegeIds + "))", new { userCode });
        }

        /// <summary>Saves the default page, the default page of each main menu, the selected favourites and notifications; OperationResult 1 when done.</summary>
        public void SaveUserSettings(UserSettingsModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    object user = new { model.SecurityUserCode, model.DefaultMenuCode };
                    connection.Execute("UPDATE SecurityUser SET DefaultMenuCode = @DefaultMenuCode WHERE SecurityUserCode = @SecurityUserCode", user, transaction);
                    connection.Execute("DELETE FROM SecurityUserDefaultMenu WHERE SecurityUserCode = @SecurityUserCode", user, transaction);
                    connection.Execute("INSERT INTO SecurityUserDefaultMenu (SecurityUserCode, ParentMenuCode, DefaultMenuCode) VALUES (@SecurityUserCode, @ParentMenuCode, @DefaultMenuCode)",
                        (model.DefaultPagesForParentMenu ?? new List<SecurityUserDefaultMenuModel>()).Where(p => p.DefaultMenuCode != null), transaction);
                    connection.Execute("DELETE FROM SecurityUserFavoriteMenu WHERE SecurityUserCode = @SecurityUserCode", user, transaction);
                    connection.Execute("INSERT INTO SecurityUserFavoriteMenu (SecurityUserCode, SystemMenuCode, OrderNo) VALUES (@SecurityUserCode, @SystemMenuCode, @OrderNo)",
                        (model.UserFavoriteMenus ?? new List<SecurityUserFavoriteMenuModel>()).Where(p => p.IsSelected)
                            .Select(p => new { model.SecurityUserCode, p.SystemMenuCode, p.OrderNo }), transaction);
                    connection.Execute("DELETE FROM SecurityUserEmailNotification WHERE SecurityUserCode = @SecurityUserCode", user, transaction);
                    connection.Execute("INSERT INTO SecurityUserEmailNotification (SecurityUserCode, EmailTemplateTypeCode) VALUES (@SecurityUserCode, @EmailTemplateTypeCode)",
                        (model.UserEmailNotifications ?? new List<SecurityUserEmailNotificationModel>()).Where(p => p.IsSelected)
                            .Select(p => new { model.SecurityUserCode, p.EmailTemplateTypeCode }), transaction);
                    transaction.Commit();
                    OperationResult = 1;
                }
            }
        }

        public List<SecurityUserFavoriteMenuModel> GetUserFavoriteMenus(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserFavoriteMenuModel>("SELECT SecurityUserCode, SystemMenuCode, OrderNo FROM SecurityUserFavoriteMenu WHERE SecurityUserCode = @userCode ORDER BY OrderNo",
                    new { userCode }).ToList();
            }
        }
    }
}
