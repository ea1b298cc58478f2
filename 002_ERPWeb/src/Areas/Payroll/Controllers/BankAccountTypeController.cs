/*
 * Serves the bank account type pages of the Payroll area and forwards every data operation to
 * IApiPayrollService. Index and the Save overloads check privilege codes before rendering, the
 * Kendo grid reads pages through BankAccountType_Read, and the posted Save and Delete return JSON
 * objects with success and message fields for the client. Add versus edit is chosen by whether the
 * posted model carries a BankAccountTypeCode.
 */
using ERPWeb.Areas.Payroll.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;


namespace ERPWeb.Areas.Payroll.Controllers
{
    using Models = global::Models;
    public class BankAccountTypeController : BaseController
    {
        private readonly IApiPayrollService _apiPayrollService;

        public BankAccountTypeController(IApiPayrollService apiPersonlaService)
        {
            // Keeps the injected payroll API client used by every action.
            _apiPayrollService = apiPersonlaService;
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Without the BankAccountTypes privilege the UnAuthorized view is shown in place of
            // the page.
            if (!CheckAuthorization((int)PersonalPrivileges.BankAccountTypes))
                return View(UnAuthorized);

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BankAccountType_Read([DataSourceRequest] DataSourceRequest request, Models.Base.QuickSearchModel searchModel)
        {
            // The Kendo request's paging is copied onto the search model before the call, so the
            // service receives both the quick-search filter and the page to fetch.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPayrollService.BankAccountType_Read(searchModel);
            // A null response becomes an empty page, so the grid gets zero rows instead of an
            // error.
            var result = response.Response ?? new PagingResult<Models.Payroll.BankAccountTypeModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Opening an existing record needs the View privilege; opening the form with no id
            // needs CreateNew.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.View : PersonalPrivileges.CreateNew;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            if (id == null)
            {

                // New records are pre-filled with the next serial from the service, turned into a
                // string for the form.
                var Serial = await _apiPayrollService.GetNextSerialBankAccountType();
                var BankAccountTypeModel = new Models.Payroll.BankAccountTypeModel();
                BankAccountTypeModel.Serial = Serial.Response.ToString();

                return PartialView(BankAccountTypeModel);
            }


            var response = await _apiPayrollService.GetBankAccountType(id);
            // For an existing id, a failed lookup returns the translated failure message and
            // status code instead of the form.
            return !response.IsSucceded ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode) : PartialView(response.Response);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(Models.Payroll.BankAccountTypeModel model)
        {
            // Adding and editing both require the EditOnBankAccountTypeRecord privilege.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.EditOnBankAccountTypeRecord))
                return View(UnAuthorized);

            try
            {

                // Validation errors are returned as JSON before any service call is made.
                if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });

                var today = GetClientDateTime(DateTime.UtcNow);
                WebApiResponse<Models.Payroll.BankAccountTypeModel> response;
               
                
                // A non-null BankAccountTypeCode identifies an existing record to edit; null means
                // a new record is added.
                if (model.BankAccountTypeCode != null)
                {

                    response = await _apiPayrollService.EditBankAccountType(model, model.BankAccountTypeCode);
                }
                else
                {

                    response = await _apiPayrollService.AddBankAccountType(model);

                }

                // The priorityExist failure is reported with success false and a message
                // translated from CommonRes; other failures go through ResponseFailedMessage
                // below.
                if (!response.IsSucceded && response.Message == "priorityExist" ) 
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess  }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its full text and then falls through to the general
                // error response.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save BankAccountType  Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }


        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.DeleteBankAccountTypeRecord))
                return View(UnAuthorized);

            try
            {
                var response = await _apiPayrollService.RemoveBankAccountType(id);
                // Failure messages here are resolved against OrganizationCategoryRes rather than
                // CommonRes.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<Models.BasicData.Resources.OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete BankAccountType   Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// The output is cached for 60 seconds, so additions or deletions may take up to a minute
        /// to show in this list.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetBankAccountTypes()
        {
            var response = await _apiPayrollService.GetBankAccountTypeList();

            // Only the Response part of the service result goes to the client; the success flag
            // and message are not included.
            var result = response.Response;   

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
