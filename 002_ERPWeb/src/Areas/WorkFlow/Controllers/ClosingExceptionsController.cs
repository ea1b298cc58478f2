/*
 * Manages per-request-type closing exceptions: it lists existing ones, lets a user gather a set of
 * employees, and saves that set for one request type. The gathered employees live in TempData
 * under "EmployeeClosingExceptionsList" across several requests. The GET Save clears the set.
 * Employee_Read hides employees already in the set, and SaveSelectedEmployeeToSave and
 * DeleteSelectedEmployee edit it. GridSelectedEmployeesToSave_Read shows the set, and the POST
 * Save sends it together with the posted RequestTypeId. Service results and caught exceptions are
 * turned into a status/message JSON object, with exceptions logged first.
 */
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Configuration;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ClosingExceptionsController : BaseController
    {
        private readonly IApiWorkFlowService _apiWfService;
        /// <summary>
        /// Peek reads without marking the entry for removal, so the set survives later requests.
        /// When nothing is stored, the getter returns a fresh empty list that is not kept until the
        /// setter runs. That is why every edit below writes the list back.
        /// </summary>
        List<EmployeeClosingExceptionModel> EmployeeClosingExceptionsList
        {
            get { return (List<EmployeeClosingExceptionModel>)TempData.Peek("EmployeeClosingExceptionsList") ?? new List<EmployeeClosingExceptionModel>(); }
            set { TempData["EmployeeClosingExceptionsList"] = value; }
        }

        public ClosingExceptionsController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.CloseRequestsExceptions_View })]
        public ActionResult Index()
        {
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.CloseRequestsExceptions_View })]
        public async Task<ActionResult> RequestTypeClosingExceptions_Read([DataSourceRequest] DataSourceRequest request, RequestSearch search)
        {
            var response = await _apiWfService.GetRequestTypeClosingException_Read(search);
            // Results are paged and sorted by Kendo using the grid's request.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.CloseRequestsExceptions_Add })]
        public async Task<ActionResult> Save(int? id)
        {
            // Starts every form with an empty set; storing null makes the getter return an empty
            // list.
            EmployeeClosingExceptionsList = null;
            RequestTypeClosingExceptionModel RequestTypeClosingException;
            // With an id, the existing exception is loaded for editing; without one, a blank model
            // is used.
            if (id.HasValue)
            {
                var resposne = await _apiWfService.GetRequestTypeClosingException(id.Value);
                 RequestTypeClosingException = resposne.Response;
            }
            else
            {
                 RequestTypeClosingException = new RequestTypeClosingExceptionModel();
            }
            // AJAX calls get a partial view without layout, while direct navigation gets the full
            // view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(RequestTypeClosingException);
            }
            return View(RequestTypeClosingException);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.CloseRequestsExceptions_Add })]
        public async Task<ActionResult> Save(RequestTypeClosingExceptionModel RequestTypeClosingExceptions)
        {
            // Model validation errors are returned before the employee set is even checked.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }
            try
            {
                bool status;
                string message;
                // An empty set is rejected with MsgSelectAtLeastOneRecord and no service call is
                // made.
                if (EmployeeClosingExceptionsList.Count == 0)
                {
                    status = false;
                    message = CommonRes.MsgSelectAtLeastOneRecord;
                    return Json(new { status = status, message = message });
                }
                // The request type comes from the posted form, but the employees come from
                // TempData rather than the post body.
                var dto = new RequestTypeClosingExceptionListModelDto()
                {
                    RequestTypeId = RequestTypeClosingExceptions.RequestTypeId,
                    EmployeeClosingExceptions = EmployeeClosingExceptionsList
                };
                var response = await _apiWfService.AddRequestTypeClosingException(dto);
                
                status = response.IsSucceded;
                message = response.Message;
                // A non-empty service message is kept as is; only an empty one is replaced by
                // SaveSuccess or SaveFailed.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
                }
                return Json(new { status = status, message = message }); ;

            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Request Type Closing Exception Error");
            }
            // Reached only after an exception has been logged.
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });

        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilegeIDs.CloseRequestsExceptions_Remove })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWfService.RemoveRequestTypeClosingException(id);

                var status = response.IsSucceded;
                var message = response.Message;
                // Same message rule as saving: the service text wins when present, otherwise
                // DeleteSuccess or DeleteFailed is used.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message;
                }
                return Json(new { status = status, message = message }); ;
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Request Type Closing Exceptions Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        public ActionResult Employee_Read([DataSourceRequest]DataSourceRequest request, EmployeeSearch employeeSearch)
        {
             // At least one of division, department, section or employee code must be given;
             // otherwise a message string is returned instead of grid data.
             if (employeeSearch.SrchDivisionCode != null || employeeSearch.SrchDepartmentCode != null || employeeSearch.SrchSectionCode != null || employeeSearch.EmpCode != null)
            {
                var FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
                var List = FingerAreaRepository.GetEmployeesFilteres(employeeSearch);
                // Search results already in the set are dropped; for example, with 5 and 9 already
                // in the set and a search returning 5, 7 and 9, only 7 is shown.
                var lstSelectedEmployeeToSave = EmployeeClosingExceptionsList.Select(p => p.EmployeeCode);
                if (lstSelectedEmployeeToSave != null)
                {
                    List = List.Where(p => !lstSelectedEmployeeToSave.Contains(p.EmployeeCode)).ToList();
                }
                return Json(List.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
             return Json(CommonRes.MsgNoDataAvailable);
        }

        public ActionResult GridSelectedEmployeesToSave_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Shows the set as it stands, which is empty if nothing has been stored.
            return Json(EmployeeClosingExceptionsList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [JsonFilter(Param = "lstSelectedEmployeeToSave", JsonDataType = typeof(List<EmployeeClosingExceptionModel>))]
        public ActionResult SaveSelectedEmployeeToSave(List<EmployeeClosingExceptionModel> lstSelectedEmployeeToSave)
        {
            try
            {
                var List = EmployeeClosingExceptionsList;
                // Entries are appended without a duplicate check, so adding the same employee
                // twice lists them twice; a null argument makes AddRange throw, which ends in the
                // general error.
                List.AddRange(lstSelectedEmployeeToSave);
                EmployeeClosingExceptionsList = List;
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccess });
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save To Selected Employee Error");
            }
            return Json(new
            {
                status = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost]
        public ActionResult DeleteSelectedEmployee(int employeeCode)
        {
            try
            {
                var List = EmployeeClosingExceptionsList;
                // Only the first entry with that code is removed; if none matches, Remove(null)
                // changes nothing and DeleteSuccess is still returned.
                var model = List.FirstOrDefault(p => p.EmployeeCode == employeeCode);
                List.Remove(model);
                EmployeeClosingExceptionsList = List;
                return Json(new { status = true, message = ValidationMessageRes.DeleteSuccess });
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Specific Employee");
            }
            return Json(new
            {
                status = false,
                message = ValidationMessageRes.GeneralError
            });
        }

    }

}
