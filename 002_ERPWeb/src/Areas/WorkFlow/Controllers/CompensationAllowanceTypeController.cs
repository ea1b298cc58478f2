/*
 * Maintains compensation allowance types and serves related lookups as JSON, passing every read
 * and write to the injected workflow API service. A Kendo grid, a save form that is partial for
 * Ajax calls and full otherwise, and delete are the maintenance actions. The other actions return
 * lists for other screens: all types, types valid for an employee's level on a date, and factor
 * types. Save and delete turn API results into success or failure messages, and log any exception
 * before returning a general error.
 */
#region Using Directives

using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using Models.SSTWebClients;
using System.Collections.Generic;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using Models.Personal;
#endregion

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class CompensationAllowanceTypeController : ERPWeb.Controllers.BaseController
    {
        private readonly IApiWorkFlowService _apiWfService;

        public CompensationAllowanceTypeController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CompensationAllowanceType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            var response = await _apiWfService.GetCompensationAllowanceType_Read(search);
            // The quick search filters on the API side; Kendo paging, sorting and filtering are
            // then applied to the returned list in memory.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            CompensationAllowanceTypesModel CompensationAllowanceTypes;
            if (id.HasValue)
            {
                var response = await _apiWfService.GetCompensationAllowanceType(id.Value);
                CompensationAllowanceTypes = response.Response;
            }
            else
            {
                CompensationAllowanceTypes = new CompensationAllowanceTypesModel();
            }

            // Ajax calls get the form as a partial for a popup; direct navigation gets the full
            // view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(CompensationAllowanceTypes);
            }
            return View(CompensationAllowanceTypes);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(CompensationAllowanceTypesModel model)
        {
            // The allowance type fixes one code before validation runs. Type 1 sets FactorTypeCode
            // to 11 and type 2 sets BalanceFactorTypeCode to 11, so validation sees the forced
            // values.
            if (model.AllowanceType == 1)
            {
                model.FactorTypeCode = 11;
            }
            if (model.AllowanceType == 2)
            {
                model.BalanceFactorTypeCode = 11;
            }


            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()), JsonRequestBehavior.AllowGet);
            }
            try
            {
                bool status;
                string message;
                // A present CompensationAllowanceTypeCode means edit; a missing one means add.
                if (model.CompensationAllowanceTypeCode.HasValue)
                {
                    var response = await _apiWfService.EditCompensationAllowanceType(model, model.CompensationAllowanceTypeCode);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWfService.AddCompensationAllowanceType(model);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                // The API's own message is kept when it has one; otherwise a resource message
                // matching the outcome is used.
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
                return Json(new Tuple<bool, string>(status, message), JsonRequestBehavior.AllowGet);
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Save Compensation Allowance Types Error");
            }
            // Only reached after an exception, because both branches of the try block return.
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWfService.RemoveCompensationAllowanceType(id);
                var status = response.IsSucceded;
                var message = response.Message;

                // Unlike Save, the API message is always replaced by the resource delete success
                // or failure message.
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
                return Json(new Tuple<bool, string>(status, message), JsonRequestBehavior.AllowGet);
            }
            catch (Exception exception)
            {
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Error, "Delete Compensation Allowance Types Error");
            }
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError), JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetCompensationAllowanceTypes()
        {
            var response = await _apiWfService.GetCompensationAllowanceType();
            var compensationAllowanceTypes = response.Response;
            return Json(compensationAllowanceTypes, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetCompensationAllowanceTypeByDate(DateTime? requestDate, int? employeeCode)
        {
            // With no employee, or an employee without a level, an empty list is returned and no
            // allowance types are looked up.
            if (employeeCode == null)
                return Json(new List<CompensationAllowanceTypesModel>(), JsonRequestBehavior.AllowGet);

            var responseEmp = await _apiWfService.GetEmployeeInfo(employeeCode ?? -1);
            var employee = responseEmp.Response;

            if (!employee.LevelCode.HasValue)
                return Json(new List<CompensationAllowanceTypesModel>(), JsonRequestBehavior.AllowGet);

            // A missing date defaults to the server's local current time.
            var dayDate = requestDate ?? DateTime.Now;
            // The level is narrowed to a byte. In an unchecked context only the low eight bits
            // remain, so a level of 300 would become 44.
            var response = await _apiWfService.CompensationAllowanceTypes((byte)(employee.LevelCode ?? -1), dayDate);
            var compensationAllowanceTypes = response.Response;

            return Json(compensationAllowanceTypes, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Passes the factor type list from the API straight to JSON.
        /// </summary>
        public async Task<JsonResult> GetFactorTypes()
        {

            var response = await _apiWfService.GetFactorTypes();
            var factorTypes = response.Response;
            return Json(factorTypes, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetFactorTypeById(int id)
        {

            // Returns the factor type for the id as the API gives it, with no null check.
            var response = await _apiWfService.GetFactorTypeById(id);
            var factorType = response.Response;
            return Json(factorType, JsonRequestBehavior.AllowGet);
        }

    }
}
