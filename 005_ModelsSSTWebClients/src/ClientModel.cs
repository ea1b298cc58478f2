using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.SSTWebClients
{
    /// <summary>
    /// The client (company) using the suite: its licences (counts kept encrypted, as stored) and its web APIs.
    /// </summary>
    public class ClientModel
    {
        public int? ClientCode { get; set; }
        public bool LicenseByClient { get; set; }
        public DateTime? LicenseLastCheckDate { get; set; }
        public string EmployeesCountLicense { get; set; }
        public string UsersCountLicense { get; set; }
        public string ConcurrentUsersCountLicense { get; set; }
        public string InventoryBranchCountLicense { get; set; }
        public string InventoryBranchAboveCount { get; set; }
        public int OnlineUsersCount { get; set; }
        public List<AppModuleClientModel> ClientModuleLicenses { get; set; }
        /// <summary>Encrypted "True"/"False" (EncryptionManager); empty when the client has no WhatsApp service.</summary>
        public string HasWhatsAppService { get; set; }
        public int ExceededLoginErrorTryAfterMinutes { get; set; }
        /// <summary>The FTP folder the API packages are downloaded from.</summary>
        public string FtpApiUrl { get; set; }
        public List<ClientAPIModel> ClientApis { get; set; } = new List<ClientAPIModel>();

        /// <summary>The base address of the client's active API of this kind, or null when it has none.</summary>
        public string GetApiByKey(ClientApi key)
        {
            return ClientApis?.FirstOrDefault(p => p.ApiId == (int)key && p.IsActive)?.ApiUrl;
        }
    }
}
