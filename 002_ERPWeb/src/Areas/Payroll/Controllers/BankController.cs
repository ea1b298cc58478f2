/*
 * Handles the payroll bank screens: an Index page, a Kendo grid read endpoint, an add/edit dialog,
 * save and delete posts, and two JSON lookups cached for 60 seconds. Each action other than the
 * two lookups first checks a privilege and returns the UnAuthorized view if the check fails. All
 * data work is passed to the injected payroll API service, whose responses carry IsSucceded,
 * Message, StatusCode and Response. The GET Save builds the dialog that the POST Save later
 * submits. Save and Delete log any exception and answer with a general-error JSON instead of
 * rethrowing it.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Helper;
using ERPWeb.Controllers;
using Models.BasicData.Resources;
using Models.Base.Resources;
using Models.Payroll;
using System.Threading.Tasks;
using Kendo.Mvc.UI;
using SSTArchitectureBase.Paging;
using Models.Base;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class BankController : BaseController
    {
        /// <summary>
        /// Set once by the constructor, and every action reaches the payroll API only through this
        /// field.
        /// </summary>
        readonly IServices.IApiPayrollService _apiPayrollService;
        public BankController(IServices.IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)PersonalPrivileges.Bank))
                return View(UnAuthorized);
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Bank_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Converts the Kendo grid's paging request into the service's paging form and attaches
            // it to the search model, so the service receives a single object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiPayrollService.Bank_Read(searchModel);

            var result = response.Response;
            // A null payload becomes an empty paging result, so the grid gets a valid empty data
            // set instead of null.
            if (result == null)
            {
                result = new PagingResult<BankGridModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(byte? id)
        {
            // A missing id means a new bank, so the add privilege is checked. A present id means
            // an edit, so the edit privilege is checked.
            var privilegeCode = id.HasValue ? PersonalPrivileges.BankEdit : PersonalPrivileges.BankAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            // A new bank's dialog is prefilled with the next serial from the service. Nothing is
            // stored until the POST Save runs.
            if (!id.HasValue)
            {
                var Serial = await _apiPayrollService.GetNextSerialBank();

                BankModel BankModel = new BankModel();
                BankModel.Serial = Serial.Response.ToString();
                return PartialView(BankModel);
            }

            var response = await _apiPayrollService.GetBank(id);

            // If an existing bank cannot be fetched, the service's message and status code are
            // returned in place of the dialog.
            if (!response.IsSucceded)
            {
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }

            return PartialView(response.Response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(BankModel model)
        {

            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.BankSave))
                return View(UnAuthorized);

            try
            {
                // Invalid input is returned as model errors before any service call, so nothing is
                // written.
                if (!ModelState.IsValid)
                    return Json(new { success = false, errors = GetModelError() });

                DateTime Date = GetClientDateTime(DateTime.UtcNow);


                WebApiResponse<BankModel> response;

                // A non-null BankCode marks an existing record and is passed to EditBank as its
                // key. A null BankCode sends the model to AddBank.
                if (model.BankCode != null)
                {
                    response = await _apiPayrollService.EditBank(model, model.BankCode);
                }
                else
                {
                    response = await _apiPayrollService.AddBank(model);
                }

                // A priorityExist failure is returned as a localized CommonRes message inside a
                // success=false JSON. Any other failure goes through ResponseFailedMessage with
                // the service's status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return response.IsSucceded ? Json(new { success = true, messages = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception e)
            {
                // An exception from the service calls is logged here, and control falls through to
                // the general-error JSON below.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Bank  Error", false);
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(byte id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.BankDelete))
                return View(UnAuthorized);
            try
            {

                WebApiResponse<bool> response;

                response = await _apiPayrollService.RemoveBank(id);

                // On success the client receives DeleteSuccess. On failure the service's message
                // and status code are resolved through OrganizationCategoryRes.
                return response.IsSucceded ? Json(new { success = true, messages = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);

            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Bank   Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        // GET: Bank/GetBanks
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetBanks()
        {
            // Because the output is cached for 60 seconds, this list can lag behind a Save or
            // Delete by up to a minute.
            var response = await _apiPayrollService.GetBankList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        // GET: Bank/GetExportFileType
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetExportFileType()
        {
            // Returns the service's export file type list unchanged as JSON, cached for 60 seconds
            // like the bank list.
            var response = await _apiPayrollService.GetExportFileType();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
