/*
 * Serves the report-settings screens and the lookups that report pages use at run time. It lists,
 * creates, edits and deletes report definitions, and copies uploaded report files into the
 * branch's Arabic and English report folders. Writes go through ReportsRepository and are judged
 * by its OperationResult. When AppSettings.AuditingDataEnabled is on, the entity is read before
 * the change, and after a successful save or delete a background thread logs the old and new
 * state. GetFixedFormula turns a report's stored FixedFormula into a concrete formula by replacing
 * the placeholder tokens listed in FixedFormulaKey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using System.Web.UI;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using BLL.Common;
using ERPWeb.Helper;
using Models.Common;
using Models.Common.Resources;
using Models.Base;
using Models.Base.Resources;
using ERPWeb.Helper;

namespace ERPWeb.Controllers
{
    public class ReportsSettingController : BaseController
    {

        [Audit]
        public ActionResult Index()
        {
            // check privileges
            if (!CheckAuthorization((int)CommonPrivileges.PvViewReport))
            {
                return View(UnAuthorized);
            }
            var appmodulerepo = new AppModuleRepository(ConnectionString, CurrentLanguage);
            // The app modules go to ViewBag.AppModule for the page's module selection.
            var model = appmodulerepo.GetAppModules();

            ViewBag.AppModule = model;

            // return view
            return View();
        }

        public ActionResult Report_Read([DataSourceRequest] DataSourceRequest request)
        {

            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            return Json(repo.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the parameters of the single report reportCode, shaped by the grid request.
        /// </summary>
        public ActionResult ReportParameters_Read([DataSourceRequest] DataSourceRequest request, int reportCode)
        {

            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            return Json(repo.GetAllReportParameters(reportCode).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // check privileges
            var privilages = id.HasValue ? CommonPrivileges.PvEditReport : CommonPrivileges.PvAddReport;

            if (!CheckAuthorization((int)privilages))
            {
                return View(UnAuthorized);
            }

            // get model
            ReportsModel model;
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            if (id != null)
            {
                model = repo.GetById((int)id);
            }
            else
            {
                model = new ReportsModel();
                // New reports start with AllClient set to true.
                model.AllClient = true;
            }
            // FixedFormulaKey lists the placeholder tokens that GetFixedFormula later replaces
            // inside FixedFormula. It is set on every load, so the form shows it for new and
            // existing reports alike.
            model.FixedFormulaKey = "1-FixStartDate \n 2-FixEndDate \n 3-FixMonth \n 4-FixYear \n 5-FixCalcNo";

            var repolkup = new ReportsRepository(ConnectionString, CurrentLanguage);
            var lookUpTables = repolkup.GetAllLookupTable();
            ViewBag.SelectionTables = lookUpTables;

            // Ajax callers get the form as a partial view without the layout. Normal navigation
            // gets the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            // return view
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(ReportsModel model)
        {
            // The posted save checks PvSaveReport, not the add or edit privilege used when the
            // form was loaded.
            if (!CheckAuthorization((int)CommonPrivileges.PvSaveReport))
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
            {
                // GetModelError turns the invalid model state into the response text, and nothing
                // is written.
                return Json(new { isSuccess = false, responseText = GetModelError() });
            }

            ReportsRepository repo = new ReportsRepository(ConnectionString, CurrentLanguage);

            // check if the request is create / edit
            bool isEdit = model.ReportCode != null;
            ReportsModel oldReport = null;

            // The stored state is read before any write, and only for edits with auditing on. For
            // inserts oldReport stays null, which LogDataSave takes to mean an insert.
            if (isEdit && AppSettings.AuditingDataEnabled)
            {
                // audit
                oldReport = repo.GetById((int)model.ReportCode);
            }

            try
            {
                // CheckValidate returning -1 means the report name already exists, and nothing is
                // saved. Any other value lets the save go ahead.
                int? result = repo.CheckValidate(model);
                if (result == -1)
                {
                    return Json(new { isSuccess = false, responseText = ReportsRes.ReportNameAlReadyExist });
                }

                // add/update and get the entity
                if (model.ReportCode != null)
                {
                    repo.Edit(model);
                }
                else
                {
                    // Add returns the new report code. It is kept on the model so SaveAttachment
                    // and the audit thread work with the stored record.
                    model.ReportCode = repo.Add(model);
                }
                // declare response values
                bool isSuccess;
                string responseText;
                // Any positive OperationResult counts as success. Only then are the files moved
                // and the audit record started.
                if (repo.OperationResult > 0)
                {

                    SaveAttachment(model);
                    isSuccess = true;
                    responseText = ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // audit
                        LogDataSave((int)model.ReportCode, oldReport);
                    }
                }
                else
                {
                    isSuccess = false;
                    responseText = ValidationMessageRes.SaveFailed;
                }

                return Json(new { isSuccess, responseText });
            }
            catch (Exception ex)
            {
                // The exception is logged, and control falls through to the GeneralError response
                // below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Reports Error");
            }

            return Json(new { isSuccess = false, responseText = ValidationMessageRes.GeneralError });
        }

        
        /// <summary>
        /// Moves the uploaded Arabic file (ReportName) and English file (ReportNameEn) from the
        /// user's temp archive folder into the branch's report folders. In temp, each upload is
        /// expected under its name with _1 (Arabic) or _2 (English) added before the extension. For
        /// example, ReportName "Payslip.rpt" is looked for as "Payslip_1.rpt" and stored as
        /// "Payslip.rpt". The result says whether the last processed file exists at its
        /// destination, so when both names are set it reflects only the English file.
        /// </summary>
        private bool SaveAttachment(ReportsModel model)
        {
            bool isSuccess = false;
            if (!string.IsNullOrEmpty(model.ReportName))
            {
                string newFileName = Path.GetFileNameWithoutExtension(model.ReportName) + "_1" + Path.GetExtension(model.ReportName);
                string toolBarArFolder = CommonHelper.SelectedBranch.ReportsArabicFolder;
                string tempPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), newFileName);
                string destinationPath = Server.MapPath(toolBarArFolder ?? "");
                AttachmentHelper.SaveRequestFile(destinationPath, tempPath, model.ReportName, false, false);
                // Success is judged by the file now existing under the destination folder with the
                // report's name.
                isSuccess = System.IO.File.Exists(Path.Combine(destinationPath, model.ReportName));

                // delete the temp file
                if (System.IO.File.Exists(tempPath))
                    System.IO.File.Delete(tempPath);
            }
            if (!string.IsNullOrEmpty(model.ReportNameEn))
            {
                string newFileName = Path.GetFileNameWithoutExtension(model.ReportNameEn) + "_2" + Path.GetExtension(model.ReportNameEn);
                string toolBarArFolder = CommonHelper.SelectedBranch.ReportsEnglishFolder;
                string tempPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), newFileName);
                string destinationPath = Server.MapPath(toolBarArFolder ?? "");
                AttachmentHelper.SaveRequestFile(destinationPath, tempPath, model.ReportNameEn, false, false);
                isSuccess = System.IO.File.Exists(Path.Combine(destinationPath, model.ReportNameEn));

                // delete the temp file
                if (System.IO.File.Exists(tempPath))
                    System.IO.File.Delete(tempPath);
            }
            return isSuccess;
        }

        /// <summary>
        /// Writes the insert or update audit record on a background thread. The request, user code
        /// and both connection strings are read on the request thread and captured by the lambda.
        /// The thread re-reads the report by reportCode, so NewEntity is what was actually stored.
        /// A null oldEntity selects the insert remarks and AuditTypes.Insert; otherwise the record
        /// is an update.
        /// </summary>
        private void LogDataSave(int reportCode, ReportsModel oldEntity)
        {
            // get request variables
            var request = this.HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var logginConnectionString = LoggingConnectionString;

            var t = new Thread((obj) =>
            {

                var repo = new ReportsRepository(connectionString, CurrentLanguage);
                var newEntity = repo.GetById(reportCode);
                // Fill LoggingModel with required information to log
                var model = new LoggingModel()
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Reports " : "Updating Reports ",
                    RemarksAr = oldEntity == null ? "إضافة التقارير " : "تعديل التقارير ",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };
                // log 
                LogAsync(request, userCode, SystemMenus.Reports, new List<LoggingModel>() { model }, connectionString, logginConnectionString);
            });

            // A background thread does not keep the process alive, and the response is returned
            // without waiting for the log.
            t.IsBackground = true;
            t.Start();
        }

  
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.PvDeleteReport))
            {
                return View(UnAuthorized);
            }

            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            ReportsModel oldEntity = null;
            // The report is read before deletion because afterwards there is no record left to put
            // in the audit entry.
            if (AppSettings.AuditingDataEnabled)
            {
                // audit
                oldEntity = repo.GetById(id);
            }

            try
            {
                repo.Delete(id);

                bool isSuccess;
                string responseText;
                if (repo.OperationResult > 0)
                {
                    isSuccess = true;
                    responseText = ValidationMessageRes.DeleteSuccess;

                }
                else
                {
                    isSuccess = false;
                    responseText = ValidationMessageRes.DeleteFailed;
                }
                // The deletion is audited only when OperationResult showed success.
                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    // audit
                    LogDataDelete(oldEntity);
                }
                return Json(new { isSuccess, responseText });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Reports Error");
            }

            return Json(new { isSuccess = false, responseText = ValidationMessageRes.GeneralError });
        }
        
        /// <summary>
        /// Logs a Delete audit record that carries only OldEntity, with English and Arabic remarks.
        /// It runs on a background thread and captures its values the same way LogDataSave does.
        /// </summary>
        private void LogDataDelete(ReportsModel oldEntity)
        {
            // get request variables
            var request = this.HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var logginConnectionString = LoggingConnectionString;

            var t = new Thread((obj) =>
            {
                // Fill LoggingModel with required information to log
                var remarks = "Removing Reports";
                var remarksAr = "حذف التقارير  ";
                var loggingModels = new List<LoggingModel>();
                loggingModels.Add(new LoggingModel() { OldEntity = oldEntity, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });
                LogAsync(request, userCode, SystemMenus.Reports, loggingModels, connectionString, logginConnectionString);
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Cached in the browser for 60 seconds only. The Payroll result depends on the current
        /// user's privileges, so it is kept per client.
        /// </summary>
        [OutputCache(Duration = 60, Location = OutputCacheLocation.Client)]
        public JsonResult GetReports(int appModuleCode)
        {
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            List<ReportsModel> model = repo.GetReports(appModuleCode);
            if (appModuleCode == (int)AppModule.Payroll)
                model = model.Where(x => CurrentUser.UserPrivileges.Contains(x.SecurityPrivilegeCode ?? 0)).ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Like the lookups below, this is output-cached for 60 seconds, so repeated calls within
        /// that time get the same response without querying again.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetLicensedAppModules()
        {
            var repo = new AppModuleRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetLicensedAppModules();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetAllClients()
        {
            // Clients come from CommonHelper.BasicDbConnection rather than the branch
            // ConnectionString, and always in Arabic whatever the current language.
            var connectionString = CommonHelper.BasicDbConnection;
            var repo = new CustomerLicenseRepository(connectionString, Languages.Arabic);
            var model = repo.GetAllClients();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetReportCountry()
        {
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetReportCountry();

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetReportVariableFormula()
        {
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetReportVariableFormula();

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetReportSortTable()
        {
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetReportSortTable();

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetLookupTables()
        {
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetAllLookupTable();

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult LookupTableGroup()
        {
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetLookupGroupTable();

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult LookupGroupColumn()
        {
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetLookupGroupColumn();

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetReportFilters(int? reportCode, int? languageId)
        {
            // A languageId of 1 selects Arabic, and any other value or null selects English. A
            // null reportCode becomes 0.
            var currentLanguage = languageId.GetValueOrDefault() == 1 ? Languages.Arabic : Languages.English;
            var repo = new ReportsRepository(ConnectionString, currentLanguage);
            var model = repo.GetReportFilters(reportCode.GetValueOrDefault());
            // bind styles
            model.OtherReportStyles = GetOtherReports(reportCode, currentLanguage);
            return PartialView("_ReportFilter", model);
        }

        /// <summary>
        /// Same data as GetReportFilters, rendered through the _ReportFilterVeuxy partial instead.
        /// </summary>
        public ActionResult GetReportFiltersVeuxy(int? reportCode, int? languageId)
        {

            var currentLanguage = languageId.GetValueOrDefault() == 1 ? Languages.Arabic : Languages.English;
            var repo = new ReportsRepository(ConnectionString, currentLanguage);
            var model = repo.GetReportFilters(reportCode.GetValueOrDefault());
            // bind styles
            model.OtherReportStyles = GetOtherReports(reportCode, currentLanguage);
            return PartialView("_ReportFilterVeuxy", model);
        }



        /// <summary>
        /// Lists other layouts of a report. These are files in Reports/Rpt/Arabic or
        /// Reports/Rpt/English under the app root whose names contain the report's file name, minus
        /// its last four characters, followed by "--". For example, ReportName "Salary.rpt" gives
        /// the rule "Salary--", and the file "Salary--Detailed.rpt" becomes an item with code
        /// "Salary--Detailed.rpt" and name "Detailed". When any file matches, a default entry with
        /// an empty code comes first. With no match the list is empty.
        /// </summary>
        public List<LookupModel> GetOtherReports(int? reportCode, Languages currentLanguage)
        {
            List<LookupModel> items = new List<LookupModel>();

            // get selected report
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            var selectedReportModel = repo.GetById(reportCode.GetValueOrDefault());

            string flolderName = "Arabic";
            if (currentLanguage == Languages.English)
                flolderName = "English";
            // get report files path
            string pathrptA = Path.Combine(Server.MapPath("~/"), "Reports/Rpt/" + flolderName + "/");

            // excule .rpt extention
            var lastIndex = selectedReportModel.ReportName.Length - 4;
            string ruleName = selectedReportModel.ReportName.Remove(lastIndex) + "--";

            var d = new DirectoryInfo(pathrptA);

            FileInfo[] Files = d.GetFiles("*" + ruleName + "*.*"); //Getting report  files

            if (Files.Length == 0)
                return items;
            else
            {
                items.Add(new LookupModel()
                {
                    LookUpCodeStr = "",
                    LookupName = CommonRes.MsgDefault
                });
                foreach (FileInfo file in Files)
                {
                    items.Add(new LookupModel()
                    {
                        LookUpCodeStr = file.Name,
                        LookupName = file.Name.Remove(file.Name.Length - 4).Replace(ruleName, "")
                    });
                }

                return items;
            }


        }

        /// <summary>
        /// Returns the report's FixedFormula with its placeholders filled for the chosen period. It
        /// returns null when the report has no formula or does not show month and year. The period
        /// starts on the day set by the WFStartPeriodTransaction config value. With 1 it covers all
        /// of srchMonth. With another value d it runs from day d of the previous month to day d-1
        /// of srchMonth; for example, d = 25 and month 3 give day 25 of month 2 through day 24 of
        /// month 3.
        /// </summary>
        public JsonResult GetFixedFormula(int reportCode, int srchYear, int srchMonth, string calcNo)
        {
            // get selected report
            var repo = new ReportsRepository(ConnectionString, CurrentLanguage);
            var selectedReportModel = repo.GetById(reportCode);

            // get start date
            var wfCalenderType = Convert.ToInt32(AppBranchProperties.GetConfigParameter("WFStartPeriodTransaction").ConfigValue); ;

            // build Fixed Formula
            if (!string.IsNullOrEmpty(selectedReportModel.FixedFormula) && selectedReportModel.ShowMonthAndYear)
            {
                DateTime srchFromDate = new DateTime(srchYear, srchMonth, wfCalenderType);
                if (wfCalenderType != 1)
                    srchFromDate = new DateTime(srchYear, srchMonth, wfCalenderType).AddMonths(-1);

                DateTime srchToDate = srchFromDate.AddMonths(1).AddDays(-1);

                // Dates are written into the formula as cdate (year,month,day).
                string fsDate = string.Format("cdate ({0},{1},{2})", srchFromDate.Year, srchFromDate.Month, srchFromDate.Day);
                string teDate = string.Format("cdate ({0},{1},{2})", srchToDate.Year, srchToDate.Month, srchToDate.Day);

                // calcNo is inserted as given. A null calcNo makes Replace remove the FixCalcNo
                // token.
                var fixedFormula = selectedReportModel.FixedFormula.Replace("FixStartDate", fsDate)
                                                    .Replace("FixEndDate", teDate)
                                                    .Replace("FixMonth", srchMonth.ToString())
                                                    .Replace("FixYear", srchYear.ToString())
                                                    .Replace("FixCalcNo", calcNo);

                return Json(fixedFormula, JsonRequestBehavior.AllowGet);
            }
            else
                return Json(null, JsonRequestBehavior.AllowGet);
        }

    }
}
