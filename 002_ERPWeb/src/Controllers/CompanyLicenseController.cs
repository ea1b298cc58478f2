/*
 * Builds the company license page for the signed-in client. After a privilege check, it loads the
 * client record and replaces each of its five license count fields with the result of
 * GetEncryptionLicenseCount. It then adds the current online user count and renders the model.
 */
namespace ERPWeb.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Web.Mvc;

    using SSTWebClients;

    using ERPWeb.Helper;

    public class CompanyLicenseController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)global::Models.Base.CommonPrivileges.Security_CompanyLicense_View))
            {
                return View(UnAuthorized);
            }

            BranchLicenseSetupRepository brachLicenseSetupRepository = new BranchLicenseSetupRepository(AppConnectionString);
            ErpClientRepository clientRepository = new ErpClientRepository(AppConnectionString);

            // The second argument is passed as false; the returned client supplies both the stored
            // license values and the client code used below.
            global::Models.SSTWebClients.ClientModel client = clientRepository.GetClientByCode(ClientCode, false);

            // Each stored value is run through GetEncryptionLicenseCount with the client code and
            // overwritten in place, so the view gets the returned value; a null client code is
            // passed as 0.
            client.EmployeesCountLicense = brachLicenseSetupRepository.GetEncryptionLicenseCount(client.EmployeesCountLicense, client.ClientCode.GetValueOrDefault());
            client.UsersCountLicense = brachLicenseSetupRepository.GetEncryptionLicenseCount(client.UsersCountLicense, client.ClientCode.GetValueOrDefault());
            client.ConcurrentUsersCountLicense = brachLicenseSetupRepository.GetEncryptionLicenseCount(client.ConcurrentUsersCountLicense, client.ClientCode.GetValueOrDefault());
            client.InventoryBranchCountLicense = brachLicenseSetupRepository.GetEncryptionLicenseCount(client.InventoryBranchCountLicense, client.ClientCode.GetValueOrDefault());
            client.InventoryBranchAboveCount = brachLicenseSetupRepository.GetEncryptionLicenseCount(client.InventoryBranchAboveCount, client.ClientCode.GetValueOrDefault());

            // The online count is whatever OnlineUsersHelper returns at this moment, not a stored
            // figure.
            var activeUsers = OnlineUsersHelper.GetOnlineUsers();
            client.OnlineUsersCount = activeUsers.Count;

            return View(client);
        }
    }
}
