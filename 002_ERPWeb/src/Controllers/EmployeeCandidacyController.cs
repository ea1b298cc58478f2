/*
 * Serves the employee candidacy screens: an authorized index page, paged grid reads, an add/edit
 * form with its JSON save, a JSON delete and a report view. Every action builds a fresh
 * EmployeeCandidacyRepository from the current connection and language. After each write, the
 * repository's OperationResult picks the reply: a positive value means success, and -1 or -2 map
 * to specific rejection messages. When AppSettings.AuditingDataEnabled is set, the record is read
 * before and after the change and handed to a background thread that writes the audit entry, so
 * the JSON reply does not wait for logging.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Models.Common;
using System;
using Kendo.Mvc.Extensions;
using Models.Common.Resources;
using CrystalDecisions.CrystalReports.Engine;
using SSTWebClients;
using static BLL.Base.LogInterface;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class EmployeeCandidacyController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Only users with the view privilege reach the page; ViewBag.Months supplies the month
            // list the view renders.
            if (!CheckAuthorization((int)CommonPrivileges.ViewEmployeeCandidacy)) { return View(UnAuthorized); }
            ViewBag.Months = CommonHelper.GetMonths();
            return View();
        }

        /// <summary>
        /// Grid data source: the Kendo request is turned into the repository's paging request and
        /// the paged result back into a DataSourceResult, with both search filters optional and
        /// passed on as given.
        /// </summary>
        public ActionResult EmployeeCandidacy_Read([DataSourceRequest]DataSourceRequest request, int? srchCandidacySetupCode, string srchSectionCode)
        {
            if (!CheckAuthorization((int)CommonPrivileges.ViewEmployeeCandidacy)) { return View(UnAuthorized); }
            EmployeeCandidacyRepository repository = new EmployeeCandidacyRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetEmployeeCandidacyDetails(srchCandidacySetupCode, srchSectionCode, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Loads the qualities of one candidacy and lets ToDataSourceResult apply the grid's
        /// paging, sorting and filtering to the returned data.
        /// </summary>
        public ActionResult gridCandidacyQuality_Read([DataSourceRequest]DataSourceRequest request, int? employeeCandidacyID)
        {
            EmployeeCandidacyRepository repository = new EmployeeCandidacyRepository(ConnectionString, CurrentLanguage);
            var data = repository.GetEmployeeCandidacyQuality(employeeCandidacyID);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// A null id gives a blank model for adding, while an id loads that record; the Add
        /// privilege is the one checked in both cases.
        /// </summary>
        public ActionResult Save(int? id)
        {
            CommonPrivileges privilege = CommonPrivileges.AddEmployeeCandidacy;
            if (!CheckAuthorization((int)privilege)) { return View(UnAuthorized); }

            EmployeeCandidacyRepository repository = new EmployeeCandidacyRepository(ConnectionString, CurrentLanguage);
            EmployeeCandidacyModel model = new EmployeeCandidacyModel();
            if (id != null)
            {
                model = repository.GetById(id.Value);
                ViewBag.SectionCode = model.SectionCode;
                var CandidacySetupCode = model.CandidacySetupCode;
                int CandidacyTypeCode;
                // The setup check returns the expired flag and, through the out parameter, the
                // setup's candidacy type code; both are copied onto the model for the form to use.
                model.CandidacySetupExpired = repository.CheckCandidacySetupIsExpired(CandidacySetupCode, out CandidacyTypeCode);
                model.CandidacyTypeCode = CandidacyTypeCode;

            }
            CommonHelper common = new CommonHelper();
            ViewBag.CompetencyTypes = common.GetCompetencyTypes();
            // Ajax calls get only the partial markup so it can be placed into an existing page;
            // normal requests get the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(EmployeeCandidacyModel model)
        {
            // An id above zero needs the Edit privilege; zero or null needs Add, because a null id
            // compares false.
            if (!CheckAuthorization((int)(model.EmployeeCandidacyID > 0 ? CommonPrivileges.EditEmployeeCandidacy : CommonPrivileges.AddEmployeeCandidacy)))
            { return View(UnAuthorized); }
            else
            {
                if (ModelState.IsValid)
                {
                    EmployeeCandidacyRepository repository = new EmployeeCandidacyRepository(ConnectionString, CurrentLanguage);
                    EmployeeCandidacyModel oldEntity = null;
                    // The old state must be read before Edit runs, otherwise the audit entry would
                    // hold the new values on both sides.
                    bool isUpdate = model.EmployeeCandidacyID.HasValue;
                    if (isUpdate && AppSettings.AuditingDataEnabled)
                    {
                        oldEntity = repository.GetById(model.EmployeeCandidacyID.GetValueOrDefault());
                    }
                    try
                    {
                        if (model.EmployeeCandidacyID > 0 && model.EmployeeCandidacyID != null)
                        {
                            repository.Edit(model);
                        }
                        else
                        {
                            // Add returns the new key; storing it on the model lets the audit read
                            // after saving find the inserted row.
                            model.EmployeeCandidacyID = repository.Add(model);
                        }
                        // OperationResult codes: above 0 saved, -1 the employee already has a
                        // candidacy this month, -2 the section has reached its maximum number of
                        // candidates, anything else a generic save failure.
                        if (repository.OperationResult > 0)
                        {
                            bool status = true;
                            string message = ValidationMessageRes.SaveSuccess;
                            if (AppSettings.AuditingDataEnabled)
                            {
                                // Reads the stored row back so the audit records what the database
                                // holds rather than what was posted.
                                var newEntity = repository.GetById(model.EmployeeCandidacyID.GetValueOrDefault());
                                LogDataSave(newEntity, oldEntity);
                            }
                            return Json(new { Status = status, Message = message });
                        }
                        else if (repository.OperationResult == -1)
                        {
                            bool status = false;
                            string message = VotingCandidateRes.ThisEmployeeHaveCandidacyThisMonth;
                            return Json(new { Status = status, Message = message });
                        }
                        else if (repository.OperationResult == -2)
                        {
                            bool status = false;
                            string message = VotingCandidateRes.MsgMaxCountCandidatesForSection;
                            return Json(new { Status = status, Message = message });
                        }
                        else
                        {
                            bool status = false;
                            string message = ValidationMessageRes.SaveFailed;
                            return Json(new { Status = status, Message = message });
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and control falls through to the GeneralError
                        // reply at the end of the method.
                        LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Employee Candidacy Error", false);
                    }
                }
                else
                {
                    return Json(new { Status = false, Message = GetModelError() });
                }
            }
            // Reached only when the try block threw, since every other path returns earlier.
            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Request, user code and both connection strings are copied into locals on the request
        /// thread, so the worker lambda uses values captured now instead of reading controller
        /// state later.
        /// </summary>
        private void LogDataSave(EmployeeCandidacyModel newEntity, EmployeeCandidacyModel oldEntity)
        {

            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            System.Threading.Thread asynclogger = new System.Threading.Thread(
                            t =>
                            {

                                LoggingModel log = new LoggingModel()
                                {
                                    OldEntity = oldEntity,
                                    NewEntity = newEntity,
                                    Remarks = oldEntity == null ? "Inserting Employee Candidacy " : "Updating Employee Candidacy",
                                    RemarksAr = oldEntity == null ? "إضافةترشيح الموظف " : "تعديل ترشيح الموظف",
                                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                                };
                                LogAsync(request, userCode, Models.Base.SystemMenus.EmployeeCandidacy, new List<LoggingModel>() { log }, connectionString, loggingConnectionString);
                            });

            // As a background thread it does not keep the process alive, and the action returns
            // without waiting for it.
            asynclogger.IsBackground = true;
            asynclogger.Start();
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.DeleteEmployeeCandidacy))
            {
                return View(UnAuthorized);
            }
            bool status;
            string message;
            EmployeeCandidacyRepository repository = new EmployeeCandidacyRepository(ConnectionString, CurrentLanguage);
            EmployeeCandidacyModel oldEntity = null;
            // Snapshot taken before deleting, because after a successful delete the row can no
            // longer be read.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = repository.GetById(id);
            }
            try
            {
                repository.Delete(id);
                // Above 0 deleted; -1 means the record is referenced by other data; any other
                // value is a plain delete failure.
                if (repository.OperationResult > 0)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else if (repository.OperationResult == -1)
                {
                    status = false;
                    message = ValidationMessageRes.ThisRecordIsrelatedtoAnotherData;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Employee Candidacy Error", false);
            }
            // An audit entry is written only for a successful delete with auditing on.
            if (status && AppSettings.AuditingDataEnabled)
            {
                LogDataDelete(oldEntity);
            }
            return Json(new { Status = status, Message = message });
        }
        /// <summary>
        /// Same capture-then-thread pattern as LogDataSave, producing one Delete entry that holds
        /// only the old entity.
        /// </summary>
        private void LogDataDelete(EmployeeCandidacyModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            System.Threading.Thread asynclogger = new System.Threading.Thread(
                            t =>
                            {
                                string msg = "Removing Employee Candidacy";
                                string msgAr = "حذف  ترشيح الموظف ";
                                List<LoggingModel> listLoggingModel = new List<LoggingModel>();
                                listLoggingModel.Add(new LoggingModel()
                                {
                                    OldEntity = oldEntity,
                                    Remarks = msg,
                                    RemarksAr = msgAr,
                                    AuditType = AuditTypes.Delete
                                });
                                LogAsync(request, userCode, Models.Base.SystemMenus.EmployeeCandidacy, listLoggingModel, connectionString, loggingConnectionString);
                            });

            asynclogger.IsBackground = true;
            asynclogger.Start();
        }
        /// <summary>
        /// Passes the id to the shared "Report" view through ViewBag, as a partial for Ajax calls
        /// and a full page otherwise.
        /// </summary>
        public ActionResult ReportEmployeeCandidacyDetails(int id)
        {
            ViewBag.EmployeeCandidacyID = id;
            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }
            else return View("Report");
        }
    }
}
