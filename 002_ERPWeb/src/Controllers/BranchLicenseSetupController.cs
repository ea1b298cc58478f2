/*
 * Shows, refreshes and edits the license limits for the current client or its selected branch.
 * Index reads the client record and, depending on its LicenseByClient flag, fills the client
 * model's count fields from either the client's own values or the selected branch's values, each
 * passed through GetEncryptionLicenseCount. UpdateLicense pulls fresh limits from the basic
 * database through CustomerLicenseRepository, writes them back to the client or branch, and maps
 * the numeric outcome to a message. Save and gridBranch_Read let the branch grid be listed and
 * edited in bulk.
 */
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using Models.Base;
using Models.Base.Resources;
using Models.SSTWebClients;
using SSTWebClients;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Models.Common;
using BLL.Common;
using ERPWeb.Helper;

namespace ERPWeb.Controllers
{
    public class BranchLicenseSetupController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Unauthorized users get the UnAuthorized view and no repository is touched.
            if (!CheckAuthorization(SystemScreens.BranchLicense))
                return View(UnAuthorized);
            ErpClientRepository erprepo = new ErpClientRepository(AppConnectionString);

            ClientModel client = erprepo.GetClientByCode(ClientCode, false);
            // This flag decides whether the limits shown come from the client row or from the
            // currently selected branch row.
            bool licenseByClient = client.LicenseByClient;

            BranchLicenseSetupRepository branchRepo = new BranchLicenseSetupRepository(AppConnectionString);
            if (licenseByClient)
            {
                // Each stored count is passed to GetEncryptionLicenseCount together with the
                // owning client's code, and the returned value replaces the field on the model
                // sent to the view.
                client.EmployeesCountLicense = branchRepo.GetEncryptionLicenseCount(client.EmployeesCountLicense, client.ClientCode.GetValueOrDefault());
                client.UsersCountLicense = branchRepo.GetEncryptionLicenseCount(client.UsersCountLicense, client.ClientCode.GetValueOrDefault());
                client.ConcurrentUsersCountLicense = branchRepo.GetEncryptionLicenseCount(client.ConcurrentUsersCountLicense, client.ClientCode.GetValueOrDefault());
                client.InventoryBranchCountLicense = branchRepo.GetEncryptionLicenseCount(client.InventoryBranchCountLicense, client.ClientCode.GetValueOrDefault());
                client.InventoryBranchAboveCount = branchRepo.GetEncryptionLicenseCount(client.InventoryBranchAboveCount, client.ClientCode.GetValueOrDefault());
            }
            else
            {
                // In branch mode the branch is looked up by the selected branch's id, and its
                // counts are copied onto the client model so the same view can show them.
                BranchModel branch = erprepo.GetBranchByCode(CommonHelper.SelectedBranch.BranchId.GetValueOrDefault());
                client.EmployeesCountLicense = branchRepo.GetEncryptionLicenseCount(branch.EmployeesCountLicense, branch.BranchCode.GetValueOrDefault());
                client.UsersCountLicense = branchRepo.GetEncryptionLicenseCount(branch.UsersCountLicense, branch.BranchCode.GetValueOrDefault());
                client.ConcurrentUsersCountLicense = branchRepo.GetEncryptionLicenseCount(branch.ConcurrentUsersCountLicense, branch.BranchCode.GetValueOrDefault());
                client.InventoryBranchCountLicense = branchRepo.GetEncryptionLicenseCount(branch.InventoryBranchCountLicense, branch.BranchCode.GetValueOrDefault());
                client.InventoryBranchAboveCount = branchRepo.GetEncryptionLicenseCount(branch.InventoryBranchCountAboveLicense, client.ClientCode.GetValueOrDefault());
            }

            // The view always receives a ClientModel, whichever source the counts came from.
            return View(client);
        }

        /// <summary>
        /// Returns the branches of the current client code, paged, sorted and filtered by the
        /// grid's DataSourceRequest.
        /// </summary>
        public ActionResult gridBranch_Read([DataSourceRequest] DataSourceRequest request)
        {
            var work = new BranchLicenseSetupRepository(AppConnectionString);
            var branchLst = work.GetBranchListByClientCode(ClientCode);
            return Json(branchLst.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        [JsonFilter(Param = "lstBranch", JsonDataType = typeof(List<BranchModel>))]
        public ActionResult Save(List<BranchModel> lstBranch)
        {

            // Saving needs its own permission, separate from viewing the screen.
            if (!CheckAuthorization(SystemScreens.BranchLicenseSave))
                return View(UnAuthorized);

            try
            {
                var work = new BranchLicenseSetupRepository(AppConnectionString);

                // The whole posted list goes through one repository call; any count above zero is
                // reported as success.
                int result = work.UpdateBranchLst(lstBranch);

                bool isSuccess;
                string message;
                if (result > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new Tuple<bool, string>(isSuccess, message));
            }
            catch (Exception ex)
            {

                // Exceptions are logged and the client receives the general error tuple instead of
                // a save-failed message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Update branch license  Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }


        public ActionResult UpdateLicense()
        {
            try
            {
                bool isSuccess;
                string message;

                // Result codes: 1 means updated, -1 means the basic database could not be reached,
                // -2 means no license data came back, and 0 means an exception inside the update.
                // -1 and -2 are shown distinctly only as the connection message versus save
                // failed.
                int result = UpdateEmployeeAndUserLicenses();

                if (result > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;
                    RedirectToAction("Index");
                }
                else if (result == -1)
                {
                    isSuccess = false;
                    message = ValidationMessageRes.MsgCantConnectToUpdateLicense;
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new Tuple<bool, string>(isSuccess, message));
            }
            catch (Exception ex)
            {

                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Update branch license  Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Fetching the client happens outside the try, so a failure there reaches the caller's
        /// catch and yields the general error rather than 0.
        /// </summary>
        public int UpdateEmployeeAndUserLicenses()
        {

            ErpClientRepository erprepo = new ErpClientRepository(AppConnectionString);


            ClientModel client = erprepo.GetClientByCode(ClientCode, false);
            try
            {

                //check if connection string is valid
                string connString = CommonHelper.BasicDbConnection;
                // The connection is tested first so an unreachable basic database yields -1
                // instead of an exception, letting the caller show a specific message.
                if (!CheckConnectionStringValid(connString))
                {
                    return -1;
                }

                CustomerLicenseRepository _licenseRepo = new CustomerLicenseRepository(connString, Languages.Arabic);

                var result = _licenseRepo.GetCustomerLicenses(client.ClientCode.GetValueOrDefault());

                // A null result means no license record exists for this client code, reported as
                // -2.
                if (result == null)
                    return -2;

                //update client in erp
                client.LicenseByClient = result.LicenseByClient;
                // The flag and check date are always updated on the client, even when the limits
                // themselves are stored on the branch.
                client.LicenseLastCheckDate = DateTime.Now.Date;
                if (result.LicenseByClient)
                {
                    client.EmployeesCountLicense = result.EmployeesCountLicense;
                    client.UsersCountLicense = result.UsersCountLicense;
                    client.ConcurrentUsersCountLicense = result.ConcurrentUsersCountLicense;
                    client.InventoryBranchCountLicense = result.InventoryBranchCountLicense;
                    client.InventoryBranchAboveCount = result.InventoryBranchAboveCount;
                    erprepo.Edit(client);
                    // Module licenses for the client are replaced after the client row is saved.
                    erprepo.UpdateAppModulesLicenses(result.ClientModuleLicenses, ClientCode);
                    return 1;
                }
                else
                {
                    // The client is saved before the branch lookup so the new LicenseByClient
                    // value is stored even when the branch license fetch returns nothing.
                    erprepo.Edit(client);
                    BranchModel branch = erprepo.GetBranchByCode(CommonHelper.SelectedBranch.BranchId.GetValueOrDefault());
                    BranchModel branchResult = _licenseRepo.GetBranchLicenses(branch.BranchCode.GetValueOrDefault());
                    if (branchResult == null)
                        return -2;

                    branch.EmployeesCountLicense = branchResult.EmployeesCountLicense;
                    branch.UsersCountLicense = branchResult.UsersCountLicense;
                    branch.ConcurrentUsersCountLicense = branchResult.ConcurrentUsersCountLicense;
                    branch.InventoryBranchCountLicense = branchResult.InventoryBranchCountLicense;
                    branch.InventoryBranchCountAboveLicense = branchResult.InventoryBranchCountAboveLicense;

                    erprepo.EditBranch(branch);
                    // Branch module licenses are keyed by the branch id, not its code.
                    erprepo.UpdateBranchAppModulesLicenses(branchResult.BranchModuleLicenses, branch.BranchId.GetValueOrDefault());
                    return 1;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// Opens and immediately closes a connection. Any exception, including a malformed
        /// connection string, gives false.
        /// </summary>
        private bool CheckConnectionStringValid(string connectionString)
        {
            try
            {
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(connectionString))
                {

                    conn.Open();
                    conn.Close();
                    return true;

                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

    }
}
