// Stand-in for the client's Authentication web API (the sign-in service of the product's backend): the user is checked
// against the SecurityUser table of the branch database named by the request's dbserver/dbname headers, and a signed-in
// user gets a token for the other APIs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using BLL.AdminComm;
using BLL.Base;
using BLL.Common;
using Models.Base;
using Models.Common;

namespace WebApi
{
    public static class SignIn
    {
        private static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, bool> SignedIn = new ConcurrentDictionary<string, bool>();

        public static bool IsToken(string token) => token != null && Tokens.ContainsKey(token);

        /// <summary>
        /// A new token for the user of the client (Authentication/{userCode}/{clientCode}), kept while the program runs;
        /// null for a user who has not signed in here.
        /// </summary>
        public static string NewToken(string userCode, string clientCode)
        {
            if (!SignedIn.ContainsKey(userCode + "/" + clientCode))
                return null;
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            var token = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            Tokens[token] = userCode + "/" + clientCode;
            return token;
        }

        /// <summary>
        /// The signed-in user (Login/Login?userName&amp;password), or null when no user of the branch database has this
        /// user name and password (stored as typed or encrypted by EncryptionManager) or the user is not active.
        /// </summary>
        public static LoggedUser Login(string server, string database, string clientCode, string userName, string password, Languages language, Action<string> log)
        {
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(database) || string.IsNullOrEmpty(userName) || password == null)
                return null;
            string connectionString = SharedKernel.ConnectionStringData.GetConnectionString(null, server, database);
            var user = new LoggedUser { UserName = userName };
            int? groupCode;
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand("SELECT * FROM SecurityUser WHERE UserName = @userName", connection))
            {
                command.Parameters.AddWithValue("@userName", userName);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    while (reader.Read())
                    {
                        row.Clear();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        var stored = row.TryGetValue("Password", out var p) ? p as string : null;
                        if (stored != null && (stored == password || EncryptionManager.Verify(password, stored)))
                            break;
                        row.Clear();
                    }
                    if (row.Count == 0 || (row.TryGetValue("IsActive", out var active) && active != null && !Convert.ToBoolean(active)))
                        return null;
                    T Field<T>(string name) => row.TryGetValue(name, out var v) && v != null ? (T)Convert.ChangeType(v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)) : default(T);
                    user.UserCode = Field<int>("SecurityUserCode");
                    user.ClientUserCode = Field<int?>("ClientUserCode");
                    user.UserName = Field<string>("UserName");
                    user.Name = Field<string>("Name");
                    user.Arabic_Name = Field<string>("Arabic_Name");
                    user.Email = Field<string>("Email");
                    user.EmployeeCode = Field<int?>("EmployeeCode");
                    user.LocationCode = Field<int?>("LocationCode");
                    user.IsGeneral = Field<bool>("IsGeneral");
                    user.UserImage = Field<string>("UserImage");
                    user.Skin = Field<string>("Skin");
                    user.DefaultMenuCode = Field<int?>("DefaultMenuCode");
                    user.Lang = Field<string>("Lang");
                    groupCode = Field<int?>("SecurityGroupCode");
                }
            }
            // the support user is the one of the first security group (as the appraisal screens read it); it sees every user
            user.IsSST = groupCode == 1;
            user.IsAdmin = user.IsSST ? 1 : 0;
            if (user.Lang != null)
                language = user.Lang.Trim() == "ar" ? Languages.Arabic : Languages.English;

            // what the site fills itself when the user changes location (HomeController.ChangeLocation), for the user's location
            Try(log, "privileges", () => user.UserPrivileges = Privileges(connectionString, user.UserCode));
            var sections = new SecurityUserSectionRepository(connectionString, language);
            var security = new SecurityRepository(connectionString, language);
            Try(log, "sections", () => user.UserSections = sections.GetSectionsByUser(user.UserCode, user.LocationCode).Select(p => p.SectionCode).ToList());
            Try(log, "employees", () => user.UserEmployees = sections.GetEmployeesByUser(user.UserCode, user.LocationCode).Select(p => p.EmployeeCode).ToList());
            Try(log, "employees with full option", () => user.UserEmployeesFullOption = sections.GetUserEmployeesFullOption(user.UserCode, user.LocationCode).ToList());
            if (user.EmployeeCode != null)
                user.UserEmployeesFullOption.Add(user.EmployeeCode.Value);
            Try(log, "authorities", () =>
            {
                user.UserAuthorityLst = security.GetUserAuthorityLst(user.UserCode, user.LocationCode);
                user.UserAuthorities = security.GetUserAuthoritiesByLocation(user.UserCode, user.LocationCode);
                user.UserAuthorityCode = user.UserAuthorities?.FirstOrDefault()?.AuthorityCode ?? 0;
                var authorities = new AuthorityRepository(connectionString, language);
                user.CEOAuthorityCode = authorities.GetAuthorityByLocationAndKind(user.LocationCode, 1);
                user.ACAuthorityCode = authorities.GetAuthorityByLocationAndKind(user.LocationCode, 2);
            });
            if (user.LocationCode != null)
                Try(log, "location", () =>
                {
                    var location = new LocationRepository(connectionString, language).GetById(user.LocationCode.Value);
                    user.UserLocations.Add(new UserLocationModel { LocationCode = user.LocationCode.Value, LocationName = language == Languages.Arabic ? location?.Arabic_Name : location?.Name });
                });
            if (user.EmployeeCode != null)
                Try(log, "sex", () => user.Sex = security.GetSex(user.EmployeeCode.Value));
            SignedIn[user.UserCode + "/" + clientCode] = true;
            return user;
        }

        /// <summary>The privileges given to the user (SecurityUserDetail) and to the user's group (SecurityGroupDetail).</summary>
        private static List<int> Privileges(string connectionString, int userCode)
        {
            var privileges = new List<int>();
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand("SELECT ud.PrivilegeID FROM SecurityUserDetail ud WHERE ud.SecurityUserID = @userCode " +
                "UNION SELECT gd.PrivilegeID FROM SecurityGroupDetail gd JOIN SecurityUser u ON u.SecurityGroupCode = gd.SecurityGroupID WHERE u.SecurityUserCode = @userCode", connection))
            {
                command.Parameters.AddWithValue("@userCode", userCode);
                connection.Open();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        privileges.Add(Convert.ToInt32(reader.GetValue(0)));
            }
            return privileges;
        }

        private static void Try(Action<string> log, string what, Action read)
        {
            try
            {
                read();
            }
            catch (Exception ex)
            {
                log("sign-in: the user's " + what + " could not be read: " + ex.Message);
            }
        }
    }
}
