/*
 * Serves the screens for employee email groups: a list grid, a details grid, an add/edit form, and
 * delete. Every action builds its own NotifEmployeesGroupRepository from the base controller's
 * ConnectionString and CurrentLanguage. Grid reads return JSON in Kendo DataSourceResult form.
 * Save and Delete read repository.OperationResult after the call: a value above zero means
 * success. The client gets a Success flag and a localized message.
 */
using BLL.NotificationService;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Logging;
using Models.NotificationService;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using BLL.Common;
using Models.Base.Resources;
using ERPWeb.Models;
using Models.Base;

namespace ERPWeb.Areas.NotificationService.Controllers
{
    public class EmailEmployeesGroupController : ERPWeb.Controllers.BaseController
    {
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult EmailEmployeesGroup_Read([DataSourceRequest] DataSourceRequest request)
        {
            // GetAll returns every group, and ToDataSourceResult then applies the grid's paging,
            // sorting and filtering to that list.
            NotifEmployeesGroupRepository notifEmployeesGroupRepository = new NotifEmployeesGroupRepository(ConnectionString, CurrentLanguage);
            return Json(notifEmployeesGroupRepository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult EmailEmployeesGroupDetails_Read([DataSourceRequest] DataSourceRequest request, int notifEmployeesGroupId, List<string> sectionCode, byte employeeType)
        {
            NotifEmployeesGroupRepository notifEmployeesGroupRepository = new NotifEmployeesGroupRepository(ConnectionString, CurrentLanguage);
            var teamEmployees = this.CurrentUser.UserEmployees;
            // The user's own employee code is appended to the team list so the details query
            // covers the user too. A user with no employee code adds 0 instead.
            teamEmployees.Add(this.CurrentUser.EmployeeCode ?? 0);
            return Json(notifEmployeesGroupRepository.GetNotifEmployeesGroupDetails(notifEmployeesGroupId, sectionCode, employeeType, teamEmployees).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int? id)
        {
            NotifEmployeesGroupRepository rep = new NotifEmployeesGroupRepository(ConnectionString, CurrentLanguage);
            NotifEmployeesGroupModel model;
            if (id.HasValue)
            {
                model = rep.GetById(id.Value);
                // Section codes come from a separate repository call and are attached to the
                // model, so the edit form shows the group's chosen sections.
                model.ListSectionCode = rep.GetEmailGroupSections(id.Value);
            }                
            else
            {
                model = new NotifEmployeesGroupModel();
                // A new group starts with the Normal employee type selected.
                model.EmployeeType = ((byte)Enums.NotifEmployeeTypes.Normal);
            }
                
            // An AJAX request gets only the partial view; a normal request gets the full page.
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(NotifEmployeesGroupModel model)
        {
            // Invalid input returns the model errors as JSON, and the repository is never called.
            if (!ModelState.IsValid)
                return Json(new { Success = false, ValidationMessage = GetModelError() });

            try
            {
                bool successfulOperation;
                string operationMessage;
                NotifEmployeesGroupRepository repository = new NotifEmployeesGroupRepository(ConnectionString, CurrentLanguage);
                                        
                // An id on the model means edit; no id means add. Add returns the new key, which
                // is stored back on the model.
                if (model.NotifEmployeesGroupId.HasValue) repository.Edit(model);
                else model.NotifEmployeesGroupId = repository.Add(model);
                    
                // A result of 0 or below (for example, no row changed) is reported as SaveFailed,
                // not as an error.
                if (repository.OperationResult > 0)
                {
                    successfulOperation = true;
                    operationMessage = ValidationMessageRes.SaveSuccess;                        
                }
                else
                {
                    successfulOperation = false;
                    operationMessage = ValidationMessageRes.SaveFailed;
                }
                return Json(new { Success = successfulOperation, ValidationMessage = operationMessage });
            }
            catch (Exception)
            {
                // Any exception is reported only as the general error message; no details go to
                // the client.
                return Json(new { Success = false, ValidationMessage = ValidationMessageRes.GeneralError });
            }
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Delete(int id)
        {
            try
            {
                NotifEmployeesGroupRepository repository = new NotifEmployeesGroupRepository(ConnectionString, CurrentLanguage);
                repository.Delete(id);

                bool successfulOperation;
                string operationMessage;

                // Success uses the same rule as Save: OperationResult must be above zero.
                if (repository.OperationResult > 0)
                {
                    successfulOperation = true;
                    operationMessage = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    successfulOperation = false;
                    operationMessage = ValidationMessageRes.DeleteFailed;
                }

                return Json(new { Success = successfulOperation, ValidationMessage = operationMessage });
            }
            catch (Exception)
            {
            }

            // This line runs only when the try block threw, because every path inside the try
            // returns. The exception is dropped and reported as DeleteFailed.
            return Json(new { Success = false, ValidationMessage = ValidationMessageRes.DeleteFailed });
        }

        public JsonResult GetEmailEmployeesGroup()
        {
            NotifEmployeesGroupRepository rep = new NotifEmployeesGroupRepository(ConnectionString, CurrentLanguage);
            // Returns the whole list as plain JSON, with no Kendo paging or filtering.
            List<NotifEmployeesGroupModel> model = rep.GetAll();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesTypes()
        {
            // GetEmployeesTypes is static, so no repository instance or connection is built here.
            List<LookupModel> model = NotifEmployeesGroupRepository.GetEmployeesTypes();
            return Json(model, JsonRequestBehavior.AllowGet);
        }
    }
}
