/*
 * Sets up vacation-due email jobs and sends them on a background thread. Status selects the
 * audience: 2 targets sections and 3 targets employee groups, and both kinds of id are carried in
 * the comma-separated SectionCode. The GET Save splits that string into the list the form binds
 * to. The POST Save joins the list back, rejects duplicates, adds or edits the record and, on
 * success, starts the send. The send's progress is kept in the application cache under
 * "VactionDue_" plus the session id, where later requests from the same session can read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NotificationServiceBLL;
using NotificationServiceModels;
using NotificationServiceModels.Resources;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Threading;

namespace NotificationServiceWeb.Controllers
{
    public class EmailVactionDueController : BaseController
    {
        //
        // GET: /EmailVactionDue/

        public ActionResult Index()
        {
            return View();
        }

        #region Methods
        public ActionResult EmailVactionDue_Read([DataSourceRequest] DataSourceRequest request)
        {

            var emailVactionRepository = new EmailVactionDueRepository(ConnectionString, CurrentLanguage);
            return Json(emailVactionRepository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult EmployeeEmailVactionDue_Read([DataSourceRequest] DataSourceRequest request, List<string> sectionCode, int? emailVactionDueCode, List<int> emailEmployeesGroupId, byte employeeType, byte status)
        {
            // With status 2 and no sections, or status 3 and no groups, nothing can match, so an
            // empty list is returned without querying the repository.
            if ((status == 2 && sectionCode == null) || (status == 3 && emailEmployeesGroupId == null))
                return Json(new List<EmailVactionDueDetailModel>(), JsonRequestBehavior.AllowGet);

            var emailVactionRepository = new EmailVactionDueRepository(ConnectionString, CurrentLanguage);
            return Json(emailVactionRepository.GetEmployeeEmailVactionDueDetails(sectionCode, emailVactionDueCode, emailEmployeesGroupId,employeeType).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        //
        // GET: /EmailVactionDue/Save/id
        public ActionResult Save(int? id)
        {
            var emailVactionRepository = new EmailVactionDueRepository(ConnectionString, CurrentLanguage);
            var emailVactionDueModel = new EmailVactionDueModel();
            if (id != null)
            {
                emailVactionDueModel = emailVactionRepository.GetById(id.GetValueOrDefault());
                // For status 3 the stored SectionCode holds group ids; for example, "4,7" becomes
                // ListGroupCode ["4","7"]. For any other status the same split fills
                // ListSectionCode.
                if (!string.IsNullOrEmpty(emailVactionDueModel.SectionCode)  && emailVactionDueModel.Status == 3 )
                {
                    string[] myList = emailVactionDueModel.SectionCode.Split(',');
                    emailVactionDueModel.ListGroupCode = new List<String>();
                    for (int i = 0; i < myList.Length; i++)
                    {
                        emailVactionDueModel.ListGroupCode.Add(myList[i].ToString());
                    }
                }
                else if (!string.IsNullOrEmpty(emailVactionDueModel.SectionCode))
                {
                    string[] myList = emailVactionDueModel.SectionCode.Split(',');
                    emailVactionDueModel.ListSectionCode = new List<String>();
                    for (int i = 0; i < myList.Length; i++)
                    {
                        emailVactionDueModel.ListSectionCode.Add(myList[i].ToString());
                    }
                }
                
                // The modification stamps are set when the form is opened, so they record the time
                // of opening, not the time of saving.
                emailVactionDueModel.ModificationDate = DateTime.Now;
                emailVactionDueModel.ModifiedBy = CurrentUser.UserCode;
            }
            else
            {
                // A new job defaults to Status 1 and EmployeeType 2. CreatedBy reads .Value, so
                // CurrentUser must have a UserCode here.
                emailVactionDueModel = new EmailVactionDueModel();
                emailVactionDueModel.CreationDate = DateTime.Now;
                emailVactionDueModel.CreatedBy = CurrentUser.UserCode.Value;
                emailVactionDueModel.Status = 1;
                emailVactionDueModel.EmployeeType = 2;
            }

            return IsAjaxRequest() ? PartialView(emailVactionDueModel) : View(emailVactionDueModel);
        }

        //
        // POST: /EmailVactionDue/Save
        [HttpPost]
        public ActionResult Save(EmailVactionDueModel model)
        {
            string successMsg;
            bool success;
            if (!ModelState.IsValid)
                return Json(new CommonMessageGeneric<bool, string> { Success = false, Message = GetModelError() });
            try
            {
                // The multi-select posts ListSectionCode, which is joined back into the stored
                // comma-separated form; for example, ["4","7"] becomes "4,7".
                if (model.ListSectionCode != null)
                {
                    model.SectionCode = string.Join(",", model.ListSectionCode);
                }
                var repository = new EmailVactionDueRepository(ConnectionString, CurrentLanguage);

                // A duplicate job stops the save before any write and returns
                // MsgVactionDueDuplicated.
                var isFound = repository.CheckVactionDueDuplicate(model);

                if (isFound)
                {
                    success = false;
                    successMsg = EmailPaySlipRes.MsgVactionDueDuplicated;
                    return Json(new CommonMessageGeneric<bool, string> { Success = success, Message = successMsg });
                }

                if (model.EmailVactionDueCode != null)
                {
                    repository.Edit(model);
                }
                else
                {
                    // Add returns the new key, and it is kept on the model so the background send
                    // works with the saved record.
                    model.EmailVactionDueCode = repository.Add(model);
                    
                }

                if (repository.OperationResult > 0)
                {
                    model.GroupCodes = new List<int>();

                    // For group sends, each id in ListSectionCode is parsed into GroupCodes and
                    // SectionCode is emptied, so the sender receives the audience only as groups.
                    // Convert.ToInt32 throws on a non-numeric id, and that exception lands in the
                    // outer catch.
                    if (model.Status == 3)       //by group
                    {
                        model.SectionCode = string.Empty;
                        foreach (var groupId in model.ListSectionCode)
                        {
                            var group = Convert.ToInt32(groupId);
                            model.GroupCodes.Add(group);
                        }
                    }
                    success = true;
                    successMsg = EmailPaySlipRes.SendVacationDueSuccess;
                    string sessionId = HttpContext.Session.SessionID;
                    // The cache entry holds "-99" while sending and "1" once SendVactionDue
                    // finishes, and it is removed if the send throws. The JSON reply returns
                    // immediately without waiting for the thread.
                    HttpContext.Cache["VactionDue_" + sessionId] = "-99";
                    Thread thread = new Thread(delegate(object p)
                    {
                        try
                        {
                            repository.SendVactionDue(model);
                            HttpContext.Cache["VactionDue_" + sessionId] = "1";
                        }
                        catch (Exception)
                        {
                            HttpContext.Cache.Remove("VactionDue_" + sessionId);
                        }
                       
                    });
                    
                    // Marking the thread as background means it does not keep the process alive
                    // after the foreground threads end.
                    thread.IsBackground = true;
                    thread.Start();
                    
                    
                }
                else
                {
                    success = false;
                    successMsg = ValidationMessages.SaveFailed;
                }
            }
            catch (Exception ex)
            {
                // The exception text and the time are appended to a daily file named "Error" +
                // yyyy-MM-dd + ".txt" in the folder from the imagePhysicalPath setting. The
                // setting is concatenated directly with the file name, so it must end with a path
                // separator. The reply is GeneralError.
                string physicalPath = System.Configuration.ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();
                
                System.IO.StreamWriter sw;
                string messagefileName = "Error" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                if (!System.IO.File.Exists(physicalPath + messagefileName))
                {
                     sw = System.IO.File.CreateText(physicalPath + messagefileName);
                     sw.Write("\r\n" + ex + DateTime.Now.ToString() + "\r\n");
                    sw.Close();
                }
                else
                {
                    sw = new System.IO.StreamWriter(physicalPath + messagefileName, true);
                    sw.Write("\r\n" + ex + DateTime.Now.ToString() + "\r\n");
                    sw.Close();
                }
                success = false;
                successMsg = ValidationMessages.GeneralError;
            }
            return Json(new CommonMessageGeneric<bool, string> { Success = success, Message = successMsg });
        }

        //
        // GET: /EmailVactionDue/Details/id
        public ActionResult Details(int id)
        {
            var emailVactionRepository = new EmailVactionDueRepository(ConnectionString, CurrentLanguage);
            // Loads the detail rows of one job, shown as a partial view when the request comes
            // through AJAX.
            var Details = emailVactionRepository.GetEmailVactionDueDetails(id);
            return IsAjaxRequest() ? PartialView(Details) : View(Details);

            
        }


        #endregion
    }
}
