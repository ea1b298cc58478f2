/*
 * Serves the band salary configuration screen: a page behind a privilege check, a Kendo grid read,
 * and a bulk save of posted band rows. The grid read hands systemEffect to the repository and lets
 * ToDataSourceResult apply the grid request to the rows. When data auditing is on, Save reads all
 * rows before and after the edit. It then hands both lists to a background thread that writes one
 * edit log per saved row, each matched to its earlier state by BandCode.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class BandSalaryConfigurationController : BaseController
    {
        [Audit]
        #region View BandSalaryConfiguration
        public ActionResult Index()
        {
            // Viewing needs the BandSalaryConfiguration privilege; a failed check returns the
            // UnAuthorized view instead of the page.
            if (!CommonHelper.CheckAuthorization((int)Models.Base.Privileges.BandSalaryConfiguration))
                return View(UnAuthorized);
            return View();
        }

        #endregion

        #region Render Data Source
        [Audit]
        public ActionResult BandSalaryConfiguration_Read([DataSourceRequest] DataSourceRequest request, int? systemEffect)
        {
            if (!CommonHelper.CheckAuthorization((int)Models.Base.Privileges.BandSalaryConfiguration))
                return View(UnAuthorized);
            BandSalaryConfigurationRepository repository = new BandSalaryConfigurationRepository(ConnectionString, CurrentLanguage);
            // systemEffect goes straight to the repository, and ToDataSourceResult then applies
            // the grid request's paging, sorting and filtering to the returned rows.
            var dataSource = repository.GetAll(systemEffect).ToDataSourceResult(request);
            return Json(dataSource, JsonRequestBehavior.AllowGet);
        }
        #endregion

        [Audit]
        #region Save Band Salary Configutration 
        [HttpPost]
        [JsonFilter(Param = "bandCodeList", JsonDataType = typeof(List<BasisModel>))]
        public ActionResult Save(List<BasisModel> bandCodeList)
        {
            // Saving is checked against the separate Edit privilege, not the view privilege.
            if (!CommonHelper.CheckAuthorization((int)Models.Base.Privileges.BandSalaryConfigurationEdit))
                return View(UnAuthorized);

            BandSalaryConfigurationRepository BandSalaryConfigurationRepository = new BandSalaryConfigurationRepository(ConnectionString, CurrentLanguage);
            List<BasisModel> modelsOldEntityLst = new List<BasisModel>();

            // The before snapshot is read ahead of Edit with a null argument, the same call later
            // used for the after snapshot, so both lists cover the same rows.
            if (AppSettings.AuditingDataEnabled)
            {
                modelsOldEntityLst = BandSalaryConfigurationRepository.GetAll(null);
            }

            try
            {
                // Edit reports success as a bool; false yields SaveFailed, and an exception is
                // logged and reported as GeneralError, both as JSON with result false.
                bool isOperationSuccess = BandSalaryConfigurationRepository.Edit(bandCodeList);
                bool result;
                string message;
                if (isOperationSuccess)
                {
                    result = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The after snapshot is reread from the store rather than taken from
                        // bandCodeList, so the log records what was actually stored.
                        var modelsNewEntityLst = BandSalaryConfigurationRepository.GetAll(null);
                        LogDataSave(modelsNewEntityLst, modelsOldEntityLst);
                    }

                }
                else
                {
                    result = false;
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }

                return Json(new { result, message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Bands Code Error");
                return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }

        }

        private void LogDataSave(List<BasisModel> newEntityLst, List<BasisModel> oldEntityLst)
        {

            // Request, user code and both connection strings are read here on the request thread,
            // and the thread below works only with these copies.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;


            var logs = new List<Models.Base.LoggingModel>();
            var scheduleThread = new Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Each new row is paired with the first old row that has the same BandCode; a
                    // row whose BandCode was absent before the save gets a null OldEntity but is
                    // still logged as an edit.
                    logs.Add(new Models.Base.LoggingModel
                    {
                        OldEntity = oldEntityLst.Where(p => p.BandCode == newEntity.BandCode).FirstOrDefault(),
                        NewEntity = newEntity,
                        Remarks = "Updating Band Salary",
                        RemarksAr = "تعديل بند المرتب",
                        AuditType = Models.Base.AuditTypes.Edit
                    });

                }
                LogAsync(request, userCode, SystemMenus.BandSalaryConfiguration, logs, connectionString, loggingConnectionString);
            });

            // A background thread does not keep the process alive, and the JSON response is
            // returned without waiting for the log to be written.
            scheduleThread.IsBackground = true;
            scheduleThread.Start();

        }
        #endregion

    }

}
