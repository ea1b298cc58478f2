using System.Collections.Generic;
using Models.SSTWebClients;

namespace Models.Base
{
    /// <summary>
    /// A branch of the client: its databases, connections, folders, settings and licence counts.
    /// The licence counts are kept encrypted, as stored.
    /// </summary>
    public partial class BranchModel
    {
        public int? BranchId { get; set; }
        public int? BranchCode { get; set; }
        public int? ClientCode { get; set; }
        public string Name { get; set; }
        public string NameAr { get; set; }

        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string PayrollServerName { get; set; }
        public string PayrollDataBaseName { get; set; }
        public string BranchAppConnection { get; set; }
        public string BranchLogConnection { get; set; }

        public string BranchFolder { get; set; }
        public string BranchLogo { get; set; }
        public string TempArchiveFolder { get; set; }
        public string ArchiveFolder { get; set; }
        public string ArchiveCompressFolder { get; set; }
        public string WorkFlowFolder { get; set; }
        public string EmailFilesFolder { get; set; }
        public string LocationLogoFolder { get; set; }
        public string AdminCommDecisionFolder { get; set; }
        public string AdminCommEmpTransactionFolder { get; set; }
        public string AdminCommTransactionFolder { get; set; }
        public string AdminCommTransactionReplyFolder { get; set; }
        public string AppraisalFolder { get; set; }
        public string CompanyRegulationFolder { get; set; }
        public string EmployeesImageFolder { get; set; }
        public string MeetingFolder { get; set; }
        public string DcRootFolder { get; set; }
        public string DCenterFolderName { get; set; }
        public string RecruitmentFolder { get; set; }
        public string ReportsArabicFolder { get; set; }
        public string ReportsEnglishFolder { get; set; }
        public string CancelledImageAr { get; set; }
        public string CancelledImageEn { get; set; }

        public string EmployeesCountLicense { get; set; }
        public string UsersCountLicense { get; set; }
        public string ConcurrentUsersCountLicense { get; set; }
        public string InventoryBranchCountLicense { get; set; }
        public string InventoryBranchCountAboveLicense { get; set; }
        /// <summary>The users that may be added past UsersCountLicense, each such addition being mailed to the licence holder.</summary>
        public string PermissionUsersCountLicense { get; set; }
        /// <summary>The branch's active users, as counted when the licence is read.</summary>
        public int ActiveUserCount { get; set; }
        public List<AppModuleClientModel> BranchModuleLicenses { get; set; }

        /// <summary>The branch's own settings, by key.</summary>
        public Dictionary<ClientKeySetting, string> AppSettings { get; set; } = new Dictionary<ClientKeySetting, string>();

        /// <summary>The setting's value, or null when the branch has none under this key; the backup folder, where the branch has none, is the site's setting (appSettings).</summary>
        public string GetAppSettingByKey(ClientKeySetting key)
        {
            if (key == ClientKeySetting.BackupAndRestoreDir && (AppSettings == null || !AppSettings.ContainsKey(key)))
                return System.Configuration.ConfigurationManager.AppSettings[key.ToString()];
            return AppSettings != null && AppSettings.TryGetValue(key, out var value) ? value : null;
        }
    }
}
