/*
 * Serves the pay slip email screens: grids of pay slip email batches and of the employees they
 * target, a create/edit form, and a post action that stores a batch and then mails the slips on a
 * background thread. Every action builds its own NotifPaySlipRepository from the connection
 * strings, the current language and the two paths below, so no repository state carries over
 * between requests. On edit, the comma-joined SectionCode is split back into lists for the form.
 * On post, the list is joined again, checked for duplicates and saved, and sending starts only
 * after a positive OperationResult. Progress of the send is kept in the application cache under a
 * key built from the session id.
 */
using ERPWeb.Controllers;
using System.Collections.Generic;
using System.Web;
using System.Threading;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.NotificationService;
using BLL.NotificationService;
using ERPWeb.Helper;
using System.IO;
using System;
using Models.Base;
using Models.Base.Resources;
using ERPWeb.Helper;
using ERPWeb.Models;
using System.Linq;
using Models.NotificationService.Resources;
using BLL.Base;
using Models.Common;

namespace ERPWeb.Areas.NotificationService.Controllers
{
    public class EmailPaySlipController : BaseController
    {
        // To Get Relative path
        protected string ReportPath
        {
            get
            {
                return Path.Combine(Server.MapPath("~/"), "Areas/NotificationService/Reports/");
            }
        }

        /// <summary>
        /// Folder of the email files configured on the selected branch, mapped to a physical path;
        /// a null branch setting is replaced by an empty string before mapping.
        /// </summary>
        protected string ImagePath
        {
            get
            {
                return Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "");
            }
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        // GET: Email PaySlip
        [SSTAuthorizationActionFilterBefore]
        public ActionResult EmailPaySlip_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Loads every pay slip batch; ToDataSourceResult then applies the Kendo grid's paging,
            // sorting and filtering in memory over the full list.
            NotifPaySlipRepository repository = new NotifPaySlipRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);
            List<NotifPaySlipModel> model = repository.GetAll();
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Feeds the employee grid of the form. Nothing is queried until a year, a period and a
        /// selection mode are all given, and modes 2 and 3 also need at least one section or group;
        /// otherwise an empty grid result is returned. getByStatus only gates these early returns
        /// and is not passed to the repository.
        /// </summary>
        public ActionResult EmployeeEmailPaySlip_Read([DataSourceRequest] DataSourceRequest request,
            List<string> sectionCodes, int? pYear, int? period, int? notifPaySlipCode,
            List<int> emailEmployeesGroupIdz, byte? employeeType, byte? sentStatus, byte? getByStatus)
        {
            if (pYear == null || period == null || getByStatus == null)
                return Json(new List<NotifPaySlipDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            else if (getByStatus == 2 && (sectionCodes == null || sectionCodes.Count == 0)) // Active Employee Group && no section chosen
                return Json(new List<NotifPaySlipDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            else if (getByStatus == 3 &&
                (emailEmployeesGroupIdz == null || emailEmployeesGroupIdz.Count == 0)) // Group Email Employees && no group emailed
                return Json(new List<NotifPaySlipDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // Limits the query to the employees this user may see, plus the user's own employee
            // code, or 0 when the user has none; the code is appended to the list that
            // UserEmployeesFullOption returns.
            List<int> userEmployees = CurrentUser.UserEmployeesFullOption;
            userEmployees.Add(CurrentUser.EmployeeCode ?? 0);

            NotifPaySlipRepository repository = new NotifPaySlipRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);

            // pYear cannot be null here because of the first check, so the cast does not throw;
            // period is passed on still nullable.
            List<NotifPaySlipDetailModel> model = repository.GetEmployeeNotifPaySlipDetails(sectionCodes,
                notifPaySlipCode, (int)pYear, period, emailEmployeesGroupIdz, employeeType, userEmployees,
                sentStatus);
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int? id)
        {
            NotifPaySlipModel model;
            NotifPaySlipRepository repository = new NotifPaySlipRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);
            if (id != null)
            {
                model = repository.GetById((int)id);
                // SectionCode holds a comma-joined list, e.g. "12,15". For Status 3 it holds group
                // codes and fills ListGroupCode; for any other status it fills ListSectionCode. An
                // empty SectionCode leaves both lists unset.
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

                // Gives the view the display name of the stored month.
                ViewBag.PeriodStr = repository.GetEmailMonthName(model.Period);
            }
            else
            {
                model = new NotifPaySlipModel();
                model.CreationDate = DateTime.Now;
                model.CreatedBy = CurrentUser.UserCode;
                model.Status = 1;
                model.EmployeeType = (byte)Enums.NotifEmployeeTypes.All;
                // A new batch defaults to the latest closed payroll month:
                // GetMaxClosingMonthByConfig returns the month and sets the year through its out
                // parameter.
                short pYear;
                byte period = repository.GetMaxClosingMonthByConfig(out pYear);
                model.PYear = pYear;
                model.Period = period;

                model.CalculateNumber = 1;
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
        public ActionResult Save(NotifPaySlipModel model)
        {
            // Every outcome of this action is a JSON object with Result and Message; invalid input
            // returns the model errors without touching the database.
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
                // The multi-select arrives as a list, e.g. ["12","15"], and is stored as "12,15";
                // when the list is null, SectionCode keeps whatever value was posted.
                if (model.ListSectionCode != null)
                {
                    model.SectionCode = string.Join(",", model.ListSectionCode);
                }
                NotifPaySlipRepository repository = new NotifPaySlipRepository(ConnectionString,
                    CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);

                // The duplicate check runs before saving and stops the post with
                // MsgPaySlipDuplicated, so nothing is stored or sent.
                var isDuplicate = repository.CheckPaySlipDuplicate(model);
                if (isDuplicate)
                {
                    return Json(new
                    {
                        Result = false,
                        Message = EmailPaySlipRes.MsgPaySlipDuplicated
                    });
                }

                // A posted NotifPaySlipCode means edit; otherwise Add returns the new code, which
                // is written back so the send step below has it.
                if (model.NotifPaySlipCode != null)
                {
                    repository.Edit(model);
                }
                else
                {
                    model.NotifPaySlipCode = repository.Add(model);
                }

                // The OperationResult set by Edit or Add decides between sending and SaveFailed; a
                // value of 0 or below means nothing was stored.
                if (repository.OperationResult > 0)
                {
                    model.GroupCodes = new List<int>();
                    // For Status 3 the posted list holds group ids: ["4","9"] becomes GroupCodes
                    // [4, 9] and SectionCode is cleared before sending. ListSectionCode must not
                    // be null in this mode. A non-numeric item makes Convert.ToInt32 throw, which
                    // the outer catch turns into GeneralError after the batch has already been
                    // saved.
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
                    // The entry is "-99" while sending and becomes "1" once SendPaySlip returns;
                    // the key is per session, so a second send from the same session overwrites
                    // it.
                    HttpContext.Cache["PaySlip_" + sessionId] = "-99";

                    //Send pay slip processing
                    CrystalReportThreadModel threadModel = CommonFunctions.GetCrystalReportThreadData();
                    // The thread outlives the response: the client gets SendSuccess as soon as the
                    // thread starts, not when the mails are out, and the surrounding try/catch
                    // never sees exceptions thrown inside it.
                    Thread thread = new Thread(delegate ()
                    {
                        repository.SendPaySlip(model, threadModel);
                        HttpContext.Cache["PaySlip_" + sessionId] = "1";
                    });
                    // Background threads do not keep the process alive, so an application shutdown
                    // can end a send partway through.
                    thread.IsBackground = true;
                    thread.Start();

                    return Json(new
                    {
                        Result = true,
                        Message = EmailPaySlipRes.SendSuccess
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
                return Json(new
                {
                    Result = false,
                    Message = ValidationMessageRes.GeneralError
                });
            }
        }

        public ActionResult Details(int id)
        {
            NotifPaySlipRepository repository = new NotifPaySlipRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);
            // Loads the per-employee rows of one stored batch.
            List<NotifPaySlipDetailModel> model = repository.GetNotifPaySlipDetails(id);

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

        /// <summary>
        /// Output is cached for 60 seconds, so a newly closed month can take up to a minute to
        /// appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetEmailMonths()
        {
            NotifPaySlipRepository repository = new NotifPaySlipRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);
            List<PeriodModel> model = repository.GetEmailMonthsWithMaxClosing();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The section list is cached for 60 seconds, like the month list.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetSections()
        {
            CommonRepository repository = new CommonRepository(ConnectionString, CurrentLanguage,
                PayrollAppConnection);
            List<SectionModel> model = repository.GetSections();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the employees of one section for a batch as plain JSON rather than a grid
        /// DataSourceResult.
        /// </summary>
        public JsonResult GetEmployeesBySection(string sectionCode, int notifPaySlipCode)
        {
            NotifPaySlipRepository repository = new NotifPaySlipRepository(ConnectionString,
                CurrentLanguage, PayrollAppConnection, ReportPath, ImagePath);
            List<NotifPaySlipDetailModel> model = repository.GetEmployeeNotifPaySlip(notifPaySlipCode,
                sectionCode);

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The sent-status options are cached for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetEmployeeSentStatus()
        {
            CommonRepository repository =
               new CommonRepository(ConnectionString, CurrentLanguage, PayrollAppConnection);
            var model = repository.GetEmployeeSentStatus();
            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
