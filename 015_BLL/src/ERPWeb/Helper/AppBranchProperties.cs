using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Threading;
using System.Web;
using BLL.Common;
using BLL.WorkFlow;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;

namespace ERPWeb.Helper
{
    /// <summary>
    /// What the web application keeps for the signed-in user and the chosen branch: the session values set at sign-in
    /// (user, branch connections, token) and the application values set at start (fixed connection, settings).
    /// Lives with the business layer because the business parts read it as well.
    /// </summary>
    public static class AppBranchProperties
    {
        private static HttpSessionStateBase Session => HttpContext.Current?.Session == null ? null : new HttpSessionStateWrapper(HttpContext.Current.Session);

        public static LoggedUser CurrentUser => Session?["LoggedUser"] as LoggedUser;

        public static ForeignerLoggedUser CurrentForeignerLoggedUser => Session?["ForeignerLoggedUser"] as ForeignerLoggedUser;

        public static BranchModel CurrentForeignerSelectedBranch => Session?["CurrentForeignerSelectedBranch"] as BranchModel;

        public static string BranchAppConnection => Convert.ToString(Session?["BranchAppConnection"]);

        public static string PayrollAppConnection => Convert.ToString(Session?["PayrollAppConnection"]);

        public static string BranchLogConnection => Convert.ToString(Session?["BranchLogConnection"]);

        /// <summary>The API token handed out at sign-in.</summary>
        public static string Token => Convert.ToString(Session?["Token"]);

        public static AlertNotification AlertNotification => Session?["AlertNotification"] as AlertNotification ?? new AlertNotification();

        public static SystemMenuModel Menu => Session?["menu"] as SystemMenuModel;

        public static string AppConnectionString => Convert.ToString(HttpContext.Current?.Application["AppConnection"]);

        public static AppSettings CurrentAppSettings => HttpContext.Current?.Application["AppSettings"] as AppSettings;

        public static string AppActiveMode => ConfigurationManager.AppSettings["AppActiveMode"];

        public static string ServerDomainName => ConfigurationManager.AppSettings["ServerDomainName"];

        public static string AppServerName => new SqlConnectionStringBuilder(AppConnectionString).DataSource;

        public static string AppDatabaseName => new SqlConnectionStringBuilder(AppConnectionString).InitialCatalog;

        public static int AppSessionExpireNotificationMinutes => Convert.ToInt32(ConfigurationManager.AppSettings["AppSessionExpireNotificationMinutes"] ?? "2");

        public static Languages CurrentLanguage => Thread.CurrentThread.CurrentCulture.Name == "ar" ? Languages.Arabic : Languages.English;

        public static string BranchCountryCode => CurrentUser?.SelectedBranch?.GetAppSettingByKey(ClientKeySetting.CountryCode);

        /// <summary>A branch counts in Hijri years unless its calendar setting is "G" (Gregorian).</summary>
        public static bool IsHijri => !string.Equals(CurrentUser?.SelectedBranch?.GetAppSettingByKey(ClientKeySetting.CalendarType) ?? "G", "G", StringComparison.OrdinalIgnoreCase);


        public static List<RequestTypeModel> RequestTypeList => new RequestTypeRepository(BranchAppConnection, CurrentLanguage).GetAll();

        public static ConfigParameterModel GetConfigParameter(string configKey) => new ConfigParameterRepository(BranchAppConnection, CurrentLanguage).GetById(configKey);

        public static LabelsNameModel GetLabelName(string key) => new LabelsNameRepository(BranchAppConnection, CurrentLanguage).GetById(key);

        /// <summary>Whether the signed-in user holds the privilege.</summary>
        public static bool CheckAuthorization(int privilegeCode) => CurrentUser?.UserPrivileges != null && CurrentUser.UserPrivileges.Contains(privilegeCode);
    }
}
