/*
 * Serves the employee group screens: a grid listing groups, a form to create or edit one,
 * deletion, and assignment of employees to a group. Every action builds a fresh
 * EmployeeGroupRepositry from the connection string and current language, so no state is shared
 * between requests. Writes report their outcome through the repository's OperationResult, read
 * after the call, which the controller maps to a JSON Status/Messages pair for the client. Each
 * action that changes data checks a privilege first and returns the UnAuthorized view when the
 * check fails. The GET Save form feeds the POST Save that persists it, and the GET
 * SaveEmployeesGroup dialog feeds the POST that saves group members.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using BLL.Personal;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class EmployeeGroupController : BaseController
    {
     
        #region Employee Group
        public ActionResult Index()
        {
            if(!CheckAuthorization((int)PersonalPrivileges.EmployeeGroup))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new { Status = false, Messages = GetModelError() });
            return View();
        }

        /// <summary>
        /// Paging is pushed to the repository: the Kendo request is converted to a paging request,
        /// and the paged result is converted back into the grid's format.
        /// </summary>
        public ActionResult EmployeeGroup_Read([DataSourceRequest]DataSourceRequest request, bool? isQuickSearch, string srchQuickSearch)
        {
            var model = new EmployeeSearch(true);
            // Only presence matters here: a request with isQuickSearch=false still sets
            // IsQuickSearch to true, and only an absent value leaves it false.
            model.IsQuickSearch = isQuickSearch.HasValue ? true:false;
            model.SrchQuickSearch = srchQuickSearch;
            var repository = new EmployeeGroupRepositry(ConnectionString, CurrentLanguage);
            var result = repository.GetAllEmployeeGroup( model, ConvertDataSourceRequestToPagingRequest(request));

            return Json(ConvertPagingResultToDataSourceResult(result),
                JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Add/Edit  Employee Group
        public ActionResult Save(int? id)
        {
            // A given id means editing an existing group; with no id the form opens for a new
            // group and is checked against the view privilege.
            PersonalPrivileges privilege = id != null ? PersonalPrivileges.EmployeeGroupEdit : PersonalPrivileges.EmployeeGroupView;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);
            // The UTC time is converted to the client's time before it is stamped on the model, so
            // the form carries the audit values that the POST will later save.
            var currentTime = GetClientDateTime(DateTime.UtcNow);
            var repository = new EmployeeGroupRepositry(ConnectionString, CurrentLanguage);
            EmployeeGroupModel model;
            if (id != null)
            {
                model = repository.GetById((int)id);
                model.ModificationDate = currentTime;           
                model.ModifiedBy = CurrentUser.UserCode;
            }
            else
            {
                model = new EmployeeGroupModel();
                model.CreationDate = currentTime;   
                model.CreatedBy = CurrentUser.UserCode;
            }

            // Ajax calls get the form as a partial, for use in a dialog; direct navigation gets
            // the full page.
            if(Request.IsAjaxRequest())
                return PartialView(model);
            else return View(model);
        }

        [HttpPost]
        public ActionResult Save(EmployeeGroupModel model)
        {
            // Edit versus add is decided by whether the posted model already carries a group code.
            // The same test picks Edit or Add below.
            if (!CommonHelper.CheckAuthorization((int)(model.EmployeeGroupCode != null ? PersonalPrivileges.EmployeeGroupEdit : PersonalPrivileges.EmployeeGroupAdd)))
                return View(UnAuthorized);
            if (!ModelState.IsValid)
                return Json(new { Status = false, Messages = GetModelError() });

            var isEdit = model.EmployeeGroupCode != null;
            var repository = new EmployeeGroupRepositry(ConnectionString, CurrentLanguage);
            try
            {
                if (model.EmployeeGroupCode != null)
                {
                    repository.Edit(model);
                }
                else
                {
                    // Add returns the new key, which is written back onto the model.
                    model.EmployeeGroupCode = repository.Add(model);
                }

                // OperationResult is read after the call. A positive value means saved, -2 maps to
                // the message that no more groups can be created, and any other value gives a
                // generic failure.
                if (repository.OperationResult > 0)
                    return Json(new { Status = true, Messages = ValidationMessageRes.SaveSuccess });
                else if (repository.OperationResult == -2)
                    return Json(new { Status = false, Messages = ValidationMessageRes.MsgNotPossibleMoreGroup });
                else
                    return Json(new { Status = false, Messages = ValidationMessageRes.SaveFailed });
            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to the general error response below, so
                // they are not thrown to the client.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Employee Group  Type Error");
            }
            return Json(new { Status = false, Messages = ValidationMessageRes.GeneralError });
        }
        #endregion
        #region Delete Employee Group
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.EmployeeGroupDelete))
                return View(UnAuthorized);
            try
            {
                var repository = new EmployeeGroupRepositry(ConnectionString, CurrentLanguage);
                repository.Delete(id);
                // This follows the same OperationResult rule as Save; a positive value is reported
                // with the save-success message.
                if (repository.OperationResult > 0)
                    return Json(new { Status = true, Messages = ValidationMessageRes.SaveSuccess });
                else return Json(new { Status = false, Messages = ValidationMessageRes.SaveFailed });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Orientation Error");
            }
            return Json(new { Status = false, Messages = ValidationMessageRes.GeneralError });
        }
        #endregion
        #region Add Employees To Group
        public ActionResult SaveEmployeesGroup(int? id)
        {
            PersonalPrivileges privilege = id != null ? PersonalPrivileges.EmployeeGroupEdit : PersonalPrivileges.EmployeeGroupView;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);
            EmployeeGroupModel model;
            var repository = new EmployeeGroupRepositry(ConnectionString, CurrentLanguage);
            // A missing id becomes 0 through GetValueOrDefault, so GetById is always called.
            model = repository.GetById(id.GetValueOrDefault());
            // The group goes to the view through ViewBag, and the partial is rendered without a
            // model.
            ViewBag.EmployeeGroupModel = model;
            return PartialView();


        }

        /// <summary>
        /// JsonFilter is configured to bind the listEmployee parameter from JSON as a
        /// List&lt;Employee_EmployeeGroupModel&gt;.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "listEmployee", JsonDataType = typeof(List<Employee_EmployeeGroupModel>))]
        public ActionResult SaveEmployeesGroup(List<Employee_EmployeeGroupModel> listEmployee)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.EmployeeGroupSave))
                return View(UnAuthorized);
            var repository = new EmployeeGroupRepositry(ConnectionString, CurrentLanguage);
            // The returned value is not used; success is read from OperationResult afterwards.
            var result = repository.SaveEmployeesGroup(listEmployee);

            try
            {
                if (repository.OperationResult > 0)
                    return Json(new { Status = true, Messages = ValidationMessageRes.SaveSuccess });
                else return Json(new { Status = false, Messages = ValidationMessageRes.SaveFailed });
                
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Employee Group Type Error");
            }
            return Json(new { Status = false, Messages = ValidationMessageRes.GeneralError });

        }

        public ActionResult GetEmployees_Read([DataSourceRequest]DataSourceRequest request, int? employeeGroupCode)
        {
            var repository = new EmployeeGroupRepositry(ConnectionString, CurrentLanguage);
            // A null employeeGroupCode is passed to the repository unchanged.
            var result = repository.GetEmployees(employeeGroupCode);

            // Unlike EmployeeGroup_Read, this fetches the whole list, and Kendo's
            // ToDataSourceResult applies the grid's paging, sorting and filtering in memory.
            return Json(result.ToDataSourceResult(request),
                JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
