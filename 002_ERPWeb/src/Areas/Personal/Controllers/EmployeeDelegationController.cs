/*
 * Serves the employee delegation screens: listing delegations in a grid, showing and saving the
 * edit form, deleting, and lookup endpoints that feed the form. Each action checks a
 * PersonalPrivileges value through CheckAuthorization and creates a new
 * EmployeeDelegationRepositry for that call, using the current connection string and language.
 * When the config value WfAddRequestToWorkWithEmployeeDelegation is true, saves and deletes are
 * tied to a workflow master request through the injected IApiWorkFlowService. In that mode, a
 * newly inserted local row is deleted again if the workflow step fails. A successful save e-mails
 * the employee and the delegator. When auditing is enabled, saves and deletes also write an audit
 * entry on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Common;
using Models.Personal.Resources;
using BLL.Personal;
using Models.Base;
using Models.Common;
using ERPWeb.Helper;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Personal;
using SST.Integration.Dto;
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Areas.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow;
using Models.Personal.Resources;
using ValidationMessageRes = Models.Base.Resources.ValidationMessageRes;

using SSTArchitectureBase.Paging;
using EmpDelegationFields = Models.AdminComm.EmpDelegationFields;
namespace ERPWeb.Areas.Personal.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Every action answers JSON as a KeyValuePair of success flag and message, except the page
    /// actions. Unauthorized calls get the UnAuthorized view instead.
    /// </summary>
    public class EmployeeDelegationController : BaseController
    {
        /// <summary>
        /// Workflow API client, set once by the constructor. Save and Delete use it only when the
        /// workflow config flag is true.
        /// </summary>
        private readonly IApiWorkFlowService apiservice;

        /// <summary>
        /// The workflow service is supplied by the dependency resolver; the controller holds no
        /// other injected state.
        /// </summary>
        public EmployeeDelegationController(ERPWeb.Areas.WorkFlow.IApiWorkFlowService _apiservice)
        {
            apiservice = _apiservice;
        }
        
        /// <summary>
        /// Returns the list page, or the unauthorized view when the user lacks
        /// ViewEmployeeDelegation.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            // Checking permissions to allow this action
            if (!CheckAuthorization((int)PersonalPrivileges.ViewEmployeeDelegation))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        /// <summary>
        /// Kendo grid data source. Whatever the client posted for the section and employee filters
        /// is replaced with the current user's values before the query runs.
        /// </summary>
        public ActionResult EmployeeDelegation_Read([DataSourceRequest] DataSourceRequest request, SerchEmpTrackModel serchModel)
        {

            serchModel.CurrentEmpSectionCode = CurrentUser.UserSections;
            serchModel.CurrentEmployeeCode = CurrentUser.EmployeeCode; ;
            EmployeeDelegationRepositry _repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            // The Kendo request is converted to the repository's paging request. The total Count
            // becomes the grid Total, so the pager reflects every matching row rather than only
            // the current page.
            PagingResult<EmpDelegationModel> searchResults = _repository.GetAll(serchModel, ConvertDataSourceRequestToPagingRequest(request));
            DataSourceResult returnResults = new DataSourceResult { Data = searchResults.Items, Total = searchResults.Count };

            // AllowGet is required because the grid reads through GET and MVC otherwise refuses
            // JSON on GET.
            return Json(returnResults, JsonRequestBehavior.AllowGet);
        }
              
        /// <summary>
        /// The privilege depends on whether an id is given. With an id the form opens for editing
        /// and needs EditEmployeeDelegation; without one it needs AddEmployeeDelegation.
        /// </summary>
        public ActionResult Save(int? id)
        {
            // Check Authorization
            var privilege = id.HasValue ? PersonalPrivileges.EditEmployeeDelegation : PersonalPrivileges.AddEmployeeDelegation;
            if (!CheckAuthorization((int) privilege))
            {
                return View(UnAuthorized);
            }

            BLL.WorkFlow.RequestTypeRepository _repositoryRequestType = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            List< EmpDelegationDetailModel> empDelegationDetailsList = new List<EmpDelegationDetailModel>();
            // Builds one detail row per active request type. A null RequestTypeId becomes 0, and
            // the Arabic or English name is chosen by the current language.
            foreach (var requestTypeRecord in _repositoryRequestType.GetAllActiveTypes())
            {
                EmpDelegationDetailModel empDelegationDetail = new EmpDelegationDetailModel();

                empDelegationDetail.DelegationTypeId = requestTypeRecord.RequestTypeId.GetValueOrDefault();
                empDelegationDetail.RequestTypeName = CurrentLanguage == Languages.Arabic ? requestTypeRecord.RequestTypeName : requestTypeRecord.RequestTypeNameEn;
                empDelegationDetailsList.Add(empDelegationDetail);
            }
            ViewBag.empDelegationDetailsList = empDelegationDetailsList;

            EmployeeDelegationRepositry _repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            EmpDelegationModel empDelegation;
            if (id.HasValue)
            {
                // For an existing record, the delegation and its already selected request types
                // are loaded for the form.
                empDelegation = _repository.GetById(id.Value);
                ViewBag.DelegationRequestTypes = _repository.GetDelegationRequestTypes(id.Value);

                string strSectionCodes = string.Empty;
                // Joins the record's section codes with commas, for example sections 10 and 20
                // give "10,20".
                foreach (var item in empDelegation.Emp_DelegationSection)
                {
                    strSectionCodes += item.SectionCode + ",";
                }
                // The trailing comma is trimmed only when something was appended, so a delegation
                // with no sections yields an empty string.
                if (strSectionCodes.Length > 0)
                {
                    strSectionCodes = strSectionCodes.Remove(strSectionCodes.Length - 1);
                }
                ViewBag.strSectionCodes = strSectionCodes;
            }
            else
            {
                // A new record starts with RowStatusCode 1 and a creation date in client time plus
                // its Hijri equivalent. The ViewBag entries get empty values so the view never
                // receives nulls.
                DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
                empDelegation = new EmpDelegationModel();
                empDelegation.RowStatusCode = 1;
                empDelegation.CreationDate = currentDate;
                empDelegation.CreationDateHijri = DateUtilities.ConvertDateToHijri(currentDate);
                ViewBag.DelegationRequestTypes = new List<Models.Personal.EmpDelegationDetailModel>();
                ViewBag.strSectionCodes = string.Empty;

            }

            //RequestTypesGroups

             BLL.WorkFlow.RequestTypeRepository _repositoryRequestTypes = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
             

            // Request type groups let the form reload the request type list per group through
            // RequestTypesDetails.
            ViewBag.RequestTypesGroups = _repositoryRequestTypes.GetRequestTypesGroups();

            // AJAX callers get the form as a partial for a dialog; normal navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(empDelegation);
            }

            return View(empDelegation);
        }

        /// <summary>
        /// Handles both add and edit. Unlike the GET form, this one always requires
        /// ManageEmployeeDelegation.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Save(EmpDelegationModel empDelegation)
        {
            if (!CheckAuthorization((int)PersonalPrivileges.ManageEmployeeDelegation))
            {
                return View(UnAuthorized);
            }

            // Validation errors are returned as a false pair carrying the collected model error
            // text, and nothing is written.
            if (!ModelState.IsValid)
            {
                return Json(new KeyValuePair<bool, string>(false, GetModelError()));
            }

            EmployeeDelegationRepositry _repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            // An overlapping or duplicate delegation, as judged by the repository, stops the save
            // before any write.
            if (_repository.CheckDelegationFound(empDelegation))
            {
                return Json(new KeyValuePair<bool, string>(false, EmpDelegationRes.DelegationFound));
            }

            try
            {
                EmpDelegationModel oldEntity = null;
                // The stored state is captured before editing so the audit entry can show old and
                // new values. This happens only for edits while auditing is on.
                if (empDelegation.DelegationId.HasValue && AppSettings.AuditingDataEnabled) oldEntity = _repository.GetDelegationForLog(empDelegation.DelegationId.Value);

                // Get Control AddRequestToWorkWithEmployeeDelegation from sys_Config 
                bool addRequestToEmployeeDelegation = Convert.ToBoolean(CommonHelper.GetConfigParameter("WfAddRequestToWorkWithEmployeeDelegation").ConfigValue);

                // In workflow mode the row is written with RowStatusCode 0, not the 1 a new form
                // starts with, and is flagged as created with a request.
                if (addRequestToEmployeeDelegation)
                {
                    empDelegation.RowStatusCode = 0;
                    empDelegation.IsAddRequest = true;
                }


                bool status = false;
                string message = string.Empty;

                bool isAdd;
                if (empDelegation.DelegationId != null)
                {

                    isAdd = false;

                    // IsAddRequest was set just above whenever the flag is true, so this check
                    // effectively depends on the flag alone. An edit is refused once the linked
                    // master request exists and either has any approval or is not an original
                    // request.
                    if (addRequestToEmployeeDelegation && empDelegation.IsAddRequest)
                    {
                        var response = await apiservice.GetMasterRequestByDelegationId(empDelegation.DelegationId.Value);
                        var model = response.Response;
                        if (model != null && model.MasterRequestCode != null && (model.HaveAnyApproval || model.MainType != (byte)MainRequestType.OriginalRequest ))
                            return Json(new KeyValuePair<bool, string>(false, MyProfileRes.MsgCantEditDelegation));
                    }


                    // The edit path creates no new workflow request; only the add path below does.
                    _repository.Edit(empDelegation);
                }
                else
                {
                    isAdd = true;

                    // Add returns the new key. It is stored on the model because the workflow
                    // request, notification and audit all read DelegationId.Value.
                    empDelegation.DelegationId = _repository.Add(empDelegation);

                }

                // A non-negative OperationResult from the last Add or Edit counts as success.
                if (_repository.OperationResult >= 0)
                {
                    status = true;
                }

                // New delegations in workflow mode also need a workflow request. Status is reset
                // so that only that step's outcome decides success.
                if (status && addRequestToEmployeeDelegation && isAdd)
                {
                    status = false;

                    DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
                    TrackRepository employeeTrackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                    // A track must be configured for the EmployeeDelegation request type. Without
                    // one, the just-inserted row is deleted so no delegation is left without a
                    // request.
                    var requestTypeTrack = employeeTrackRepository.GetTrackByRequestType((int)RequestType.EmployeeDelegation);

                    if (requestTypeTrack == null)
                    {
                        status = false;
                        _repository.Delete(empDelegation.DelegationId.Value);
                        message = ValidationMessageRes.TrackNotExistForThisRequestType;
                        return Json(new KeyValuePair<bool, string>(status, message));
                    }

                    // The payload links the new delegation id to a master request on the found
                    // track, dated in client time.
                    var employeeDelegationModel = new ApiMasterRequestsModel()
                    {
                        TrackCode = requestTypeTrack.TrackId.Value,
                        RequestTypeCode = (int)RequestType.EmployeeDelegation,
                        EmployeeDelegationRequestNavigations = new EmployeeDelegationRequestModel()
                        {
                            DelegationId = empDelegation.DelegationId.Value
                        },
                        RequestDate = currentDate
                    };

                    var response = await apiservice.AddEmployeeDelegationRequest(employeeDelegationModel);

                    // If the workflow API rejects the request, the inserted row is deleted and the
                    // API's own message is returned to the client.
                    if (!response.IsSucceded)
                    {
                        status = false;
                        _repository.Delete(empDelegation.DelegationId.Value);
                        return Json(new KeyValuePair<bool, string>(false, response.Message));
                    }
                    else
                    {
                        status = true;
                    }

                }

                // Reached with status true after a successful edit, a non-workflow add, or a
                // workflow add whose request was created.
                if (status)
                {
                    // Send notification
                    EmailTemplateCodes notificationType = EmailTemplateCodes.EmployeeDelegation;
                    // The template body is filled from the stored delegation details, not from the
                    // posted model.
                    EmailTemplateModel emailTemplate = GetEmailTemplate(empDelegation.DelegationId.Value, notificationType);

                    SecurityUserRepository repositorySecurityUser = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    // Mail recipients are the users linked to the delegated employee and to the
                    // delegator.
                    var users = repositorySecurityUser.GetEmployeesUsers(new List<int?> { empDelegation.EmployeeId, empDelegation.DelegatorId });
                    List<System.Net.Mail.MailAddress> mailingList = GetToMailingList(users);

                    // Mail is sent only when at least one address was resolved; the save still
                    // reports success otherwise.
                    if (mailingList != null && mailingList.Any())
                    {
                        string notificationKey = "EmployeeDelegation";
                        // The embedded image folder comes from the selected branch setting, mapped
                        // with an empty path when none is set. The notification key, delegation id
                        // and menu id are passed along with the mail.
                        SendMailWithEmbeddedImagesAsync(ConnectionString, mailingList,
                             null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                            notificationKey, empDelegation.DelegationId.Value, (int)SystemMenus.EmployeeDelegation);
                    }

                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }

                // Auditing runs only after a successful save, with oldEntity null for inserts.
                if (status && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(empDelegation.DelegationId.Value, oldEntity);
                }
                return Json(new KeyValuePair<bool, string>(status, message));
            }
            catch (Exception e)
            {
                // Any exception is logged and execution falls through to the GeneralError
                // response. This includes config parsing, repository calls and workflow API calls.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Request Type Error");
            }

            return Json(new KeyValuePair<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Loads the delegation details and the template for the given code, then renders the body
        /// with the delegation's names and dates.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(int delegationId, EmailTemplateCodes emailTemplateCode)
        {
            EmployeeDelegationRepositry _Repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            EmpDelegationModel employeeDelegation = _Repository.GetDetialById(delegationId);

            //Get the email content.
            EmailTemplateRepository _emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = _emailTemplateRepository.GetEmailTemplate((int)emailTemplateCode, null, null);

            var replacements = new EmpDelegationFields
            {
                EmployeeName = employeeDelegation.EmployeeName,
                DelegationName = employeeDelegation.DelegationName,
                FromDate = employeeDelegation.FromDate.ToString("yyyy-MM-dd"),
                ToDate = employeeDelegation.ToDate.ToString("yyyy-MM-dd")
            };

            // Only the body is rendered through RazorParse; the subject is returned as stored.
            emailTemplate.Body = emailTemplate.Body.RazorParse(replacements);


            return emailTemplate;
        }

        /// <summary>
        /// Request, user code and both connection strings are copied into locals on the request
        /// thread. The audit delegate then uses those copies instead of reading controller
        /// properties after the action returns.
        /// </summary>
        private void LogDataSave(int delegationId, EmpDelegationModel oldEntity)
        {
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            string _connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            // Log Data in another thread to avoid performance issue
            System.Threading.Thread auditThread = new System.Threading.Thread(delegate (object t)
            {
                // Get sent employee delegation entity
                EmployeeDelegationRepositry repository = new EmployeeDelegationRepositry(_connectionString, CurrentLanguage);
                // The saved row is read back from the database as the new entity. A null oldEntity
                // marks the entry as an insert, otherwise as an update.
                var firstTimeEntity = repository.GetDelegationForLog(delegationId);

                var logModel = new LoggingModel()
                {
                    NewEntity = firstTimeEntity,
                    OldEntity = oldEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting new Delegation for Employee {0}", firstTimeEntity.EmployeeId) : string.Format("Updating Delegation for Employee {0}", firstTimeEntity.EmployeeId),
                    RemarksAr = oldEntity == null ? string.Format("إضافة تفويض جديد للموظف {0}", firstTimeEntity.EmployeeId) : string.Format("تعديل التفويض للموظف {0}", firstTimeEntity.EmployeeId),
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(httpRequest, userCode, SystemMenus.EmployeeDelegation, new List<LoggingModel> { logModel }, _connectionString, loggingConnectionString);
            });

            // A background thread does not keep the process alive, and the response is returned
            // without waiting for the audit.
            auditThread.IsBackground = true;
            auditThread.Start();
        }

        /// <summary>
        /// In workflow mode, a delegation created with a request must have that request removed
        /// through the API before the local row is deleted.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            // Checking permissions to allow this action
            if (!CheckAuthorization((int)PersonalPrivileges.DeleteEmployeeDelegation))
            {
                return View(UnAuthorized);
            }

            try
            {
                bool status = false;
                string message = string.Empty;

                EmployeeDelegationRepositry _repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                // Get Control AddRequestToWorkWithEmployeeDelegation from sys_Config
                bool addRequestToEmployeeDelegation = Convert.ToBoolean(CommonHelper.GetConfigParameter("WfAddRequestToWorkWithEmployeeDelegation").ConfigValue);

                if (addRequestToEmployeeDelegation)
                {
                    // CheckIsAddRequest tells whether this delegation was saved with a workflow
                    // request.
                    var isAddRequest = _repository.CheckIsAddRequest(id);
                    if (isAddRequest)
                    {
                        status = false;
                        var response = await apiservice.RemoveDelegationRequest(id);
                        // On API failure, the local row is kept and the API message is returned.
                        if (!response.IsSucceded)
                            return Json(new KeyValuePair<bool, string>(false, response.Message));
                        // In this branch, success follows from the API response alone;
                        // OperationResult is not consulted.
                        _repository.Delete(id);
                        status = true;
                    }
                    else
                    {
                        // A delegation without a workflow request is deleted directly, and
                        // OperationResult decides success.
                        _repository.Delete(id);
                        if (_repository.OperationResult >= 0)
                        {
                            status = true;
                        }
                    }

                }
                else
                {
                    _repository.Delete(id);
                    if (_repository.OperationResult >= 0)
                    {
                        status = true;
                    }
                }

                

               

                if (status)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }

                // The audit entry is written only after a successful delete.
                if (status && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(id);
                }

                return Json(new KeyValuePair<bool, string>(status, message));
            }
            catch (Exception e)
            {
                // Exceptions are logged under a delete-specific label and the general error
                // message is returned.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Employee Delegation Error");
            }

            return Json(new KeyValuePair<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Runs after Delete, reading the row again on a background thread. The log records an
        /// Update whose old RowStatusCode is fixed at 1 and whose new value is whatever the stored
        /// row now holds.
        /// </summary>
        private void LogDataDelete(int delegationId)
        {
            var httpRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            string _connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            // Log Data in another thread to avoid performance issue
            System.Threading.Thread auditThread = new System.Threading.Thread(delegate (object t)
            {
                // Get removed employee delegation entity
                EmployeeDelegationRepositry repository = new EmployeeDelegationRepositry(_connectionString, CurrentLanguage);
                // The row is read after the delete has run, and its EmployeeId is used in both
                // remarks.
                var oldEntity = repository.GetDelegationForLog(delegationId);
                var newEntity = new EmpDelegationModel() { DelegationId = delegationId, RowStatusCode = oldEntity.RowStatusCode };

                var logModel = new LoggingModel()
                {
                    OldEntity = new EmpDelegationModel() { DelegationId = delegationId, RowStatusCode = 1 },
                    NewEntity = newEntity,
                    Remarks = string.Format("Removing Delegation for Employee {0}", oldEntity.EmployeeId),
                    RemarksAr = string.Format("حذف التفويض للموظف {0}", oldEntity.EmployeeId),
                    AuditType = AuditTypes.Update
                };

                LogAsync(httpRequest, userCode, SystemMenus.EmployeeDelegation, new List<LoggingModel> { logModel }, _connectionString, loggingConnectionString);
            });

            // Marked as background like the save audit so it cannot delay process shutdown.
            auditThread.IsBackground = true;
            auditThread.Start();
        }

        /// <summary>
        /// Lists candidate employees for the current user's location, with an empty filter and
        /// division.
        /// </summary>
        public JsonResult GetEmployeesDelegation()
        {
            EmployeeDelegationRepositry _repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            List<EmployeeModel> employeesList = _repository.GetEmployeesDelegation(CurrentUser.LocationCode, "","");

            return Json(employeesList, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Same lookup as GetEmployeesDelegation, narrowed by a free-text filter and a division
        /// code, both empty by default.
        /// </summary>
        public JsonResult GetEmployeesDelegationFilter(string filter = "" ,string divisionCode ="")
        {
            EmployeeDelegationRepositry _repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            List<EmployeeModel> employeesList = _repository.GetEmployeesDelegation(CurrentUser.LocationCode, filter ,divisionCode);

            return Json(employeesList, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Returns the delegation candidates for one employee code within the current user's
        /// location.
        /// </summary>
        public JsonResult GetCurrentEmployeesDelegation(int empcode)
        {
            EmployeeDelegationRepositry _repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            List<EmployeeModel> employeesList = _repository.GetEmployeeDelegation(CurrentUser.LocationCode ,empcode);

            return Json(employeesList, JsonRequestBehavior.AllowGet);

        }


        //DelegationRequestTypes
        public ActionResult RequestTypesDetails(int? id , int requestTypeGroupCode)
        {
            // Same preparation as the GET Save form, but the request type list is limited to the
            // chosen group so the form can swap lists per group.
            BLL.WorkFlow.RequestTypeRepository _repositoryRequestType = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            List<EmpDelegationDetailModel> empDelegationDetailsList = new List<EmpDelegationDetailModel>();
            foreach (var requestTypeRecord in _repositoryRequestType.GetAllActiveTypesByGroups(requestTypeGroupCode))
            {
                EmpDelegationDetailModel empDelegationDetail = new EmpDelegationDetailModel();

                empDelegationDetail.DelegationTypeId = requestTypeRecord.RequestTypeId.GetValueOrDefault();
                empDelegationDetail.RequestTypeName = CurrentLanguage == Languages.Arabic ? requestTypeRecord.RequestTypeName : requestTypeRecord.RequestTypeNameEn;
                empDelegationDetailsList.Add(empDelegationDetail);
            }
            ViewBag.empDelegationDetailsList = empDelegationDetailsList;

            EmployeeDelegationRepositry _repository = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
            EmpDelegationModel empDelegation;
            if (id.HasValue)
            {
                // For an existing delegation, its selected request types are loaded so the group
                // list can show which are already chosen.
                empDelegation = _repository.GetById(id.Value);
                ViewBag.DelegationRequestTypes = _repository.GetDelegationRequestTypes(id.Value);

                string strSectionCodes = string.Empty;
                foreach (var item in empDelegation.Emp_DelegationSection)
                {
                    strSectionCodes += item.SectionCode + ",";
                }
                if (strSectionCodes.Length > 0)
                {
                    strSectionCodes = strSectionCodes.Remove(strSectionCodes.Length - 1);
                }
                ViewBag.strSectionCodes = strSectionCodes;
            }
            else
            {
                // Without an id, the same defaults as a new form are set, with empty ViewBag
                // entries.
                DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
                empDelegation = new EmpDelegationModel();
                empDelegation.RowStatusCode = 1;
                empDelegation.CreationDate = currentDate;
                empDelegation.CreationDateHijri = DateUtilities.ConvertDateToHijri(currentDate);
                ViewBag.DelegationRequestTypes = new List<Models.Personal.EmpDelegationDetailModel>();
                ViewBag.strSectionCodes = string.Empty;

            }
            // The _RequestTypes partial receives no model and works only from the ViewBag values
            // set above.
            return PartialView("_RequestTypes");
        }
    }
}
