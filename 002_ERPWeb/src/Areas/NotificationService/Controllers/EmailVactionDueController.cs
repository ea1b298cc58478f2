/*
 * Serves the vacation-due email screens in the same shape as the pay slip controller: grids of
 * batches and target employees, a create/edit form, and a post that saves a batch and sends
 * vacation-due mails on a background thread. Read-only actions build NotifVactionDueRepository
 * with empty report and image paths; only the employee grid and the post give it the mapped
 * folders. Month defaults and month names come from NotifPaySlipRepository, so both features share
 * the same closing-month rule. The send marker in the application cache is "-99" while running,
 * "1" on success, and is removed on failure.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.NotificationService.Resources;
using Models.NotificationService;
using Models.Base.Resources;
using BLL.NotificationService;
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using ERPWeb.Helper;
using System.Linq;

namespace ERPWeb.Areas.NotificationService.Controllers
{
    public class EmailVactionDueController : BaseController
    {
        // To Get Relative path
        protected string ReportPath
        {
            // Absolute folder of the report files, mapped again from the site root on each access.
            get
            {
                return Path.Combine(Server.MapPath("~/"), "Areas/NotificationService/Reports/");
            }
        }

        protected string ImagePath
        {
            // Fixed email-files folder under the site root; unlike the pay slip controller, it
            // does not depend on the selected branch.
            get
            {
                return Path.Combine(Server.MapPath("~/"), "Images/EmailFiles/");
            }
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult EmailVactionDue_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Listing batches passes empty report and image paths to the repository.
            NotifVactionDueRepository repository = new NotifVactionDueRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, "", "");
            List<NotifVactionDueModel> model = repository.GetAll();
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// No year or period is required here. An absent getByStatus or employeeType reaches the
        /// repository as 0 through GetValueOrDefault, while modes 2 and 3 still require at least
        /// one section or group.
        /// </summary>
        public ActionResult EmployeeEmailVactionDue_Read([DataSourceRequest] DataSourceRequest request,
            List<string> sectionCodes, int? notifVactionDueCode, 
            List<int> emailEmployeesGroupIdz, byte? employeeType, byte? getByStatus
            , byte? sentStatus)
        {
            if (getByStatus == 2 && (sectionCodes == null || sectionCodes.Count == 0)) // Active Employee Group && no section chosen
                return Json(new List<NotifVactionDueDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            else if (getByStatus == 3 &&
                (emailEmployeesGroupIdz == null || emailEmployeesGroupIdz.Count == 0)) // Group Email Employees && no group emailed
                return Json(new List<NotifVactionDueDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // The visibility list here is UserEmployees, not the UserEmployeesFullOption used by
            // the pay slip grid, with the user's own code, or 0, appended.
            List<int> userEmployees = CurrentUser.UserEmployees;
            userEmployees.Add(CurrentUser.EmployeeCode ?? 0);

            NotifVactionDueRepository repository = new NotifVactionDueRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);
            List<NotifVactionDueDetailModel> model = repository.GetEmployeeNotifVactionDueDetails(
                sectionCodes, notifVactionDueCode, emailEmployeesGroupIdz, employeeType.GetValueOrDefault(),
                getByStatus.GetValueOrDefault(), userEmployees, sentStatus);
            
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int? id)
        {
            NotifVactionDueModel model;
            NotifVactionDueRepository repository = new NotifVactionDueRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, "", "");
            if (id != null)
            {
                model = repository.GetById((int)id);
                // Same split as the pay slip form: for Status 3 the comma-joined SectionCode, e.g.
                // "4,9", fills ListGroupCode; otherwise it fills ListSectionCode.
                if (!string.IsNullOrEmpty(model.SectionCode) && model.Status == 3)
                {
                    string[] groupCodes = model.SectionCode.Split(',');
                    model.ListGroupCode = new List<string>();
                    for (int i = 0; i < groupCodes.Length; i++)
                    {
                        model.ListGroupCode.Add(groupCodes[i].ToString());
                    }
                }
                else if (!string.IsNullOrEmpty(model.SectionCode))
                {
                    string[] sectioncodes = model.SectionCode.Split(',');
                    model.ListSectionCode = new List<string>();
                    for (int i = 0; i < sectioncodes.Length; i++)
                    {
                        model.ListSectionCode.Add(sectioncodes[i].ToString());
                    }
                }

                model.ModificationDate = DateTime.Now;
                model.ModifiedBy = CurrentUser.UserCode;

                // Month names are resolved through the pay slip repository; a vacation batch
                // stores two months, Period and ConPeriod, and each gets its own display string.
                NotifPaySlipRepository notifRepository = new NotifPaySlipRepository(ConnectionString,
                    CurrentLanguage, PayrollAppConnection, "", "");
                ViewBag.PeriodStr = notifRepository.GetEmailMonthName(model.Period);
                ViewBag.ConPeriodStr = notifRepository.GetEmailMonthName(model.ConPeriod);
            }
            else
            {
                model = new NotifVactionDueModel();
                model.CreationDate = DateTime.Now;
                model.CreatedBy = CurrentUser.UserCode;
                model.Status = 1;
                model.EmployeeType = (byte)Enums.NotifEmployeeTypes.All;
                // A new batch gets PYear from the out parameter and starts with both Period and
                // ConPeriod set to the latest closed month.
                NotifPaySlipRepository notifPaySlipRepository = new NotifPaySlipRepository(ConnectionString, CurrentLanguage,
                    PayrollAppConnection, "", "");
                short pYear;
                byte period = notifPaySlipRepository.GetMaxClosingMonthByConfig(out pYear);
                model.PYear = pYear;
                model.Period = period;
                model.ConPeriod = period;
            }

            // Safty for accessing this function from anywhere
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public ActionResult Save(NotifVactionDueModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new
                {
                    Result = false,
                    Message = GetModelError()
                });
            }

            try
            {
                // The selected list, e.g. ["12","15"], is stored as "12,15"; a null list leaves
                // the posted SectionCode as it is.
                if (model.ListSectionCode != null)
                {
                    model.SectionCode = string.Join(",", model.ListSectionCode);
                }
                NotifVactionDueRepository repository = new NotifVactionDueRepository(ConnectionString,
                    CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);

                // A duplicate stops the post with MsgVactionDueDuplicated before anything is
                // stored.
                var isDuplicate = repository.CheckVactionDueDuplicate(model);
                if (isDuplicate)
                {
                    return Json(new
                    {
                        Result = false,
                        Message = EmailPaySlipRes.MsgVactionDueDuplicated
                    });
                }

                // Edit runs when a code was posted; otherwise Add returns the new code, which is
                // kept on the model for the send.
                if (model.NotifVactionDueCode != null)
                {
                    repository.Edit(model);
                }
                else
                {
                    model.NotifVactionDueCode = repository.Add(model);
                }

                // Sending starts only when Edit or Add reports an OperationResult above 0;
                // otherwise the reply is SaveFailed.
                if (repository.OperationResult > 0)
                {
                    model.GroupCodes = new List<int>();
                    // For Status 3 the posted ListSectionCode carries group ids, which are
                    // converted to GroupCodes with SectionCode cleared. A non-numeric id throws
                    // and ends in GeneralError after the save.
                    if (model.Status == 3)
                    {
                        model.SectionCode = string.Empty;
                        foreach (var item in model.ListSectionCode)
                        {
                            model.GroupCodes.Add(Convert.ToInt32(item));
                        }
                    }

                    //extract sessionId before calling the thread
                    string sessionId = HttpContext.Session.SessionID;
                    // Marks the send for this session as running; the key is shared by every send
                    // from the same session.
                    HttpContext.Cache["VactionDue_" + sessionId] = "-99";

                    //Send vacation due processing
                    CrystalReportThreadModel threadModel = CommonFunctions.GetCrystalReportThreadData();
                    // The thread runs after the response, so the client gets
                    // SendVacationDueSuccess as soon as it starts.
                    Thread thread = new Thread(delegate ()
                    {
                        // Failures are caught inside the thread and the cache entry is removed, so
                        // a reader sees either "1" for success or no entry at all; the exception
                        // itself is dropped.
                        try
                        {
                            repository.SendVactionDue(model, threadModel);
                            HttpContext.Cache["VactionDue_" + sessionId] = "1";
                        }
                        catch (Exception)
                        {
                            HttpContext.Cache.Remove("VactionDue_" + sessionId);
                        }
                    });
                    // As a background thread, it does not hold the process open on shutdown.
                    thread.IsBackground = true;
                    thread.Start();

                    return Json(new
                    {
                        Result = true,
                        Message = EmailPaySlipRes.SendVacationDueSuccess
                    });
                }
                else
                {
                    return Json(new
                    {
                        Result = false,
                        Message = ValidationMessageRes.SaveFailed
                    });
                }
            }
            catch (Exception)
            {
                // This catch covers only the request thread, and the error detail is not returned.
                return Json(new
                {
                    Result = false,
                    Message = ValidationMessageRes.GeneralError
                });
            }
        }

        public ActionResult Details(int id)
        {
            NotifVactionDueRepository repository = new NotifVactionDueRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, "", "");
            // Loads the per-employee rows of one stored batch.
            List<NotifVactionDueDetailModel> model = repository.GetNotifVactionDueDetails(id);

            // Safty for accessing this function from anywhere
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        public JsonResult GetEmployeesBySection(string sectionCode, int notifVactionDueCode)
        {
            NotifVactionDueRepository repository = new NotifVactionDueRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, "", "");
            // Calls GetEmployeeNotifPaySlip on the vacation-due repository with the batch code and
            // one section code, and returns plain JSON rather than a grid result.
            List<NotifVactionDueDetailModel> model = repository.GetEmployeeNotifPaySlip(notifVactionDueCode,
                sectionCode);

            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
