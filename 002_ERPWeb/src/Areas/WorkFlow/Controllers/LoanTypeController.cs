/*
 * Serves the loan-type admin screens: a Kendo grid read, a create/edit form, delete, and several
 * JSON lookups used by other pages. Almost every action forwards to the injected
 * IApiWorkFlowService and unwraps the Response of the returned wrapper, and the controller keeps
 * no other state. The edit form is filled by the GET Save, which flattens the first details entry
 * and the split entries into form-friendly fields. It is then posted to the POST Save, which edits
 * or adds depending on whether LoanTypeCode is set.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class LoanTypeController : BaseController
    {
        /// <summary>
        /// The only dependency; every action except Index reaches loan-type data through it.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;

        public LoanTypeController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore()]
        public ActionResult Index()
        {
            return View();
        }
        // -------------------------------------- Grid & dialogs ------------------------------------------------------------------
        #region Grid & dialogs

        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> LoanType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Kendo's paging and sorting are translated into the service's paging request first,
            // so the paging is done by the service.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.LoanType_Read(search);
            // A null payload becomes an empty paging result, so the grid receives an empty page
            // instead of a null body.
            var result = response.Response ?? new PagingResult<LoanTypeModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet); /* must use AllowGet here */
        }
        #endregion
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(int? id)
        {
            LoanTypeRepository loanTypeRepository = new LoanTypeRepository(base.ConnectionString, CurrentLanguage);
            LoanTypeModel loanType;
            // An id means editing: the stored loan type is loaded and reshaped for the form;
            // without one, an empty model with an empty details list is used.
            if (id != null)
            {

                var response = await _apiWorkFlowService.GetLoanType(id);
                loanType = response.Response;
                // The form binds a single details object, so the first entry of the details list
                // is exposed through LoanTypeDetialNavigation.
                loanType.LoanTypeDetialNavigation = loanType.LoanTypeDetialsNavigation[0];
                // The boolean IsInstallment becomes a code for the form: true gives 1 and false
                // gives 2.
                loanType.LoanTypeSplitNavigation.ForEach(x => x.InstallmentCode = x.IsInstallment ? 1 : 2);
                // SalaryItems holds a comma-separated string that is split into integers for the
                // form, dropping empty pieces, so "3,7," yields [3, 7]; every non-empty piece must
                // parse as an integer.
                if (!string.IsNullOrEmpty(loanType.LoanTypeDetialsNavigation[0].SalaryItems))
                    loanType.LoanTypeDetialsNavigation[0].SalaryItemsList = loanType.LoanTypeDetialsNavigation[0].SalaryItems.Split(',').Where(x => !string.IsNullOrEmpty(x)).Select(int.Parse).ToList();
            }
            else
            {
                loanType = new LoanTypeModel();
                loanType.LoanTypeDetialsNavigation = new List<LoanTypeDetialsModel>();
            }

            // The dropdown lookups are loaded for both add and edit and passed through ViewBag.
            var responseInstallmentTypes = await _apiWorkFlowService.GetInstallmentTypes();
            var responseCalculationNumber = await _apiWorkFlowService.GetCalculationNumber();
            ViewBag.InstallmentTypes = responseInstallmentTypes.Response;
            ViewBag.CalculationNumbers = responseCalculationNumber.Response;

            // Ajax requests get the partial view for a dialog; other requests get the full page.
            return Request.IsAjaxRequest() ? PartialView(loanType) : View(loanType);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Save(LoanTypeModel loanType)
        {
            // Invalid input returns before any service call is made.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }
            try
            {
                WebApiResponse<LoanTypeModel> response;
                // A set LoanTypeCode means the record already exists and is edited; a null code
                // adds a new record.
                if (loanType.LoanTypeCode != null)
                {
                   response = await _apiWorkFlowService.EditLoanType(loanType,loanType.LoanTypeCode);
                }
                else
                {
                    response = await _apiWorkFlowService.AddLoanType(loanType);
                }

                // The "priorityExist" failure is localised from CommonRes; any other failure goes
                // through ResponseFailedMessage together with the status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            }
            catch (Exception exception)
            {
                // The exception is logged and control falls through to the general error response
                // below.
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Exception, "Save Loan Type   Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowService.RemoveLoanType(id);
                // Success and failure both answer with JSON carrying success and message fields.
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<Models.BasicData.Resources.OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception exception)
            {
                // The exception is logged and control falls through to the general error response
                // below.
                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Exception, "Delete Loan Type   Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// The output is cached for 60 seconds, so changes to loan types can take up to a minute to
        /// appear here.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetLoantype()
        {
            var response = await _apiWorkFlowService.GetLoanTypeList();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetLoanTypeDetails(int loanTypeCode)
        {
            // Only the flags a loan request needs are returned, read from the loan type and from
            // its first details entry.
            var response = await _apiWorkFlowService.GetByLoanTypeById(loanTypeCode);
            var loanType = response.Response;
            return Json(new
            {
                loanCategoryCode = loanType.LoanCategoryCode,
                canEditLoanDate = loanType.LoanTypeDetialsNavigation[0].CanEditLoanDate,
                displayMonthToStartLoanDeduct = loanType.LoanTypeDetialsNavigation[0].DisplayMonthToStartLoanDeduct,
                hasGuarantor = loanType.LoanTypeDetialsNavigation[0].HasGuarantor,
                isSplitLoan = loanType.IsSplitLoan,
                isAttachmentRequired = loanType.LoanTypeDetialsNavigation[0].IsAttachmentRequired
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached for 60 seconds like the other list lookups.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetLoanTypes()
        {
            var response = await _apiWorkFlowService.GetLoanTypes();
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetLoanTypeDetail(int loanTypeCode)
        {
            // The service payload is passed straight through as JSON, cached for 60 seconds per
            // loanTypeCode.
            var response = await _apiWorkFlowService.GetLoanTypeDetail(loanTypeCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetByLoanTypeById(int loanTypeCode)
        {
            var response = await _apiWorkFlowService.GetByLoanTypeById(loanTypeCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
