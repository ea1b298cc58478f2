#region Imports
//$ROSLYN$
using BLL.Recruitment.Services;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Transactions;
using ERPWeb.Controllers;
#endregion
namespace ERPWeb.Areas.Recruitment.Controllers
{
    /// <summary>
    /// Handles the signed-in applicant's interest in jobs that are not published online. The read,
    /// save and delete actions resolve the applicant from the current foreigner user rather than
    /// from request data.
    /// </summary>
    [MyAuthorizeForeigner]
    public class RecruitEmployeeUndeclaredPositionController : BaseForeignerController
    {
        #region Properties

        private readonly IRecruitEmployeeUndeclaredPositionService _service;
        private readonly IJobService _jobService;
        private readonly IRecruitEmployeeService _recruitEmployee;

        #endregion


        #region Constructors
        public RecruitEmployeeUndeclaredPositionController(IRecruitEmployeeUndeclaredPositionService service, IJobService jobService, IRecruitEmployeeService recruitEmployee)
        {
            _service = service;
            _jobService = jobService;
            _recruitEmployee = recruitEmployee;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Looks up the applicant tied to the current user and lists only the not-online jobs for
        /// that applicant. ViewBag carries the applicant code for the view.
        /// </summary>
        [ForeignerAudit]
        public ActionResult Index()
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeModel recruitEmployee = _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode);
            ViewBag.RecruitEmployeeCode = recruitEmployee.RecruitEmployeeCode;
            //Only Not Online
            List<JobModel> modelJob = _jobService.GetNotOnlineJobsByRecruitEmployee(CurrentLanguage, recruitEmployee.RecruitEmployeeCode);

            return View(modelJob);
        }

        /// <summary>
        /// The employeeCode argument is overwritten with the current user's applicant. The grid
        /// therefore shows only that user's rows, whatever code the client sends.
        /// ToDataSourceResult then applies the request's paging, sorting and filtering.
        /// </summary>
        public ActionResult RecruitEmployeeUndeclaredPosition_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            employeeCode = CurrentRecruitEmployeeCode();
            var list = (IEnumerable<RecruitEmployeeUndeclaredPositionModel>)_service.GetAll(CurrentLanguage, employeeCode);

            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Read, save and delete all call this, so each of those actions does its own service
        /// lookup of the current user's applicant.
        /// </summary>
        private int CurrentRecruitEmployeeCode()
        {
            return Convert.ToInt32(_recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode).RecruitEmployeeCode);
        }

        /// <summary>
        /// With an id, the stored row is loaded. Otherwise a blank model is bound to the given
        /// recruitEmployeeCode. Ajax callers receive the partial view.
        /// </summary>
        public ActionResult Save(int recruitEmployeeCode, int? id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeUndeclaredPositionModel model;
            if (id.HasValue)
            {
                model = _service.GetById(id.Value, CurrentLanguage);
            }
            else
            {
                model = new RecruitEmployeeUndeclaredPositionModel();
                model.RecruitEmployeeCode = recruitEmployeeCode;

            }

            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);


        }

        /// <summary>
        /// Always builds a new model from positionCode and the current user's applicant code. The
        /// posted recruitEmployeeCode is not read. The applicant code is returned in the JSON for
        /// the client.
        /// </summary>
        [HttpPost]
        public ActionResult Save(string positionCode, int recruitEmployeeCode)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeUndeclaredPositionModel model = new RecruitEmployeeUndeclaredPositionModel();
            model.PositionCode = positionCode;
            model.RecruitEmployeeCode = CurrentRecruitEmployeeCode();

            try
            {
                bool success;

                _service.Save(model);
                string message;

                // An OperationResult above zero after Save is taken as a written row.
                if (_service.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { success, message, model.RecruitEmployeeCode });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Employee UndeclaredPosition Error", true);
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Reads the request, user code and branch connections on the request thread. It then
        /// writes the audit from a background thread so the response is not delayed. A null
        /// oldEntity gives an Add audit with insert remarks, otherwise Update.
        /// </summary>
        private void LogDataSave(RecruitEmployeeUndeclaredPositionModel newEntity, RecruitEmployeeUndeclaredPositionModel oldEntity)
        {
            HttpRequestBase currentRequest = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;
            string connectionString = Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            Thread t = new Thread(delegate (object obj)
            {
                LoggingModel loggingModel = new LoggingModel();
                loggingModel.OldEntity = oldEntity;
                loggingModel.NewEntity = newEntity;
                loggingModel.Remarks =
                    oldEntity == null ? "Inserting Recruit Employee Undeclared Position" : "Updating Recruit Employee Undeclared Position";
                loggingModel.RemarksAr =
                    oldEntity == null
                        ? "إضافة  بيانات الوظائف الغير معلن عنها للمتقدم الى الوظيفة "
                        : "تعديل بيانات الوظائف الغير معلن عنها للمتقدم الى الوظيفة";
                loggingModel.AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update;

                List<LoggingModel> loggingModelsList = new List<LoggingModel> { loggingModel };
                LogAsync(currentRequest, userCode, loggingModelsList, connectionString, loggingConnectionString);

            });
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// The row is found by position and by the current user's applicant code, not by the posted
        /// code. Rows flagged IsAppliedForJob are never removed and get the delete-failed message.
        /// The audit snapshot is read before Remove because the row is gone afterwards.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string positionCode, int recruitEmployeeCode)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");


            RecruitEmployeeUndeclaredPositionModel oldEntity = null;

            recruitEmployeeCode = CurrentRecruitEmployeeCode();
            // The returned row's code is used both for the audit lookup and for Remove. A null
            // code becomes 0 through GetValueOrDefault.
            var modelFromDB = _service.GetAllRecruitEmployeeUndeclare(positionCode, recruitEmployeeCode);


            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity =
                    _service.GetById(modelFromDB.RecruitEmployeeUndeclaredPositionCode.GetValueOrDefault(), CurrentLanguage);
            }

            try
            {
                if (!modelFromDB.IsAppliedForJob)
                {
                    _service.Remove(modelFromDB.RecruitEmployeeUndeclaredPositionCode.GetValueOrDefault());

                    bool success;
                    string message;

                    if (_service.OperationResult > 0)
                    {
                        success = true;
                        message = ValidationMessageRes.DeleteSuccess;
                    }
                    else
                    {
                        success = false;
                        message = ValidationMessageRes.DeleteFailed;
                    }

                    // The audit is written only after a confirmed delete and only when data
                    // auditing is on. Otherwise oldEntity stays unused.
                    if (success && AppSettings.AuditingDataEnabled)
                    {
                        LogDataDelete(oldEntity);
                    }
                    return Json(new { success, message });
                }
                else
                {
                    return Json(new { success = false, message = ValidationMessageRes.DeleteFailed });
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, then the general-error JSON below is returned.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Employee Undeclared Position Error", true);
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Builds a Delete audit holding only the old entity. The values are captured on the
        /// request thread and the audit is sent from a background thread.
        /// </summary>
        private void LogDataDelete(RecruitEmployeeUndeclaredPositionModel oldEntity)
        {
            HttpRequestBase currentRequest = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;
            string connectionString = Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            Thread t = new Thread(delegate (object obj)
            {
                var remarks = "Removing Recruit Employee Undeclared Position";
                var remarksAr = "حذف بيانات الوظائف الغير معلن عنها للمتقدم الى الوظيفة ";
                var loggingModelsList = new List<LoggingModel>();
                loggingModelsList.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(currentRequest, userCode, loggingModelsList, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process running.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// The response is output-cached for 60 seconds, so jobs added or changed within that
        /// window may not appear until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetNotOnlineJobs()
        {
            var result = _jobService.GetNotOnlineJobs(CurrentLanguage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
