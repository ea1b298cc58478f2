/*
 * Serves the new-employees request screens: grid read, add/edit form and post, details,
 * signatures, delete, cancel and a contract-expiry lookup. Request data goes through the injected
 * workflow API service, whose integration manager gets new-employees header data in the
 * constructor. Employees, contract expiry dates, resignation reasons and signatures are read
 * directly from repositories built with the connection string and UI language. The form and
 * details actions add a contract expiry date to each staff replacement and fill ViewBag lists for
 * the view. Write actions answer with a JSON status and message and start the workflow hub only
 * after a successful change.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class NewEmployeesRequestController : WorkFlowBaseController
    {

        private const RequestType RequestTypeEnum = RequestType.NewEmployeesRequest;
        private const int RequestTypeInt = (int)RequestType.NewEmployeesRequest;
        private readonly IApiWorkFlowService _appWfService;
        public NewEmployeesRequestController(IApiWorkFlowService appWfService)
        {
            _appWfService = appWfService;
            // This runs before any action, so the service is configured with new-employees header
            // data by the time Index or the others call it.
            _appWfService._integrationManager.HeaderData= HeaderData.CreateHeaderData(RequestTypeInt);
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // The print setting for this request type reaches the view in
            // ViewBag.RequestTypeRepoPrint. A null wrapper returns the view built from
            // ApiResponseFailure instead.
            WebApiResponse<int> response = await this._appWfService.GetRequestTypePrint(RequestTypeInt);
            if (response is null) return this.View(this.ApiResponseFailure);
            int requestTypePrint = response.Response;
            ViewBag.RequestTypeRepoPrint = requestTypePrint;
            
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> NewEmployeesRequest_Read([DataSourceRequestAttribute] DataSourceRequest request, RequestSearch searchModel)
        {
            // The search is bound to both the user code and the employee code, and no request type
            // is set on the search model.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchEmployeeId = CurrentUser.EmployeeCode;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var requestsResponses = await _appWfService.GetSearchNewEmployeesRequest(searchModel);
            PagingResult<NewEmployeesRequestGridModel> result = requestsResponses.Response;
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            NewEmployeesRequestRepository repository = new NewEmployeesRequestRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            NewEmployeesRequestModel model;
            if (id.HasValue)
            {

                var requestResponse = await _appWfService.GetNewEmployeesRequest(id ?? 0);
                model = requestResponse.Response;
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                // The loaded request stays viewable but is flagged CantEdit when it has an
                // approval, has a MainType other than 0 or was made by another user. The post
                // action applies the same rule and refuses the save.
                if (!(!model.HaveAnyApproval && model.MainType == 0 && model.CreatedBy == CurrentUser.UserCode))
                {
                    model.CantEdit = true;
                }

                // Each staff replacement row gets its contract expiry date through one repository
                // call, so three replacements mean three lookups.
                if (requestResponse.Response.StaffReplacementNavigation.Count > 0)
                {
                    foreach (StaffReplacementModel contractExpireDate in requestResponse.Response.StaffReplacementNavigation)
                    {
                        contractExpireDate.ContractExpireDate = empRepository.GetEmployeesContractExpireDate(contractExpireDate.EmployeeCode);

                    }
                }

            }
            else
            {
                // A new request defaults to one required employee, MainType 0 and both approvals
                // at 0. It is stamped with the creator and the client date in both calendars.
                model = new NewEmployeesRequestModel();
                model.RequiredNumber = 1;
                model.MainType = 0;
                model.DepartmentApproval = 0;
                model.HRApproval = 0;
                model.CreatedBy = CurrentUser.UserCode;
                model.RequestDate = clientDateTime;
                model.RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    // The track comes from the API here, and only for users linked to an employee.
                    var employeeTrackresponse= await _appWfService.GetEmployeeTrack(CurrentUser.EmployeeCode ?? 0, RequestTypeInt);
                    var employeetrack= employeeTrackresponse.Response;
                    if (employeetrack is not null)
                    {
                        // The track name follows the UI language: Arabic uses TrackName and any
                        // other language uses TrackNameEn. A null TrackId becomes 0.
                        model.TrackName = CurrentLanguage == Languages.Arabic
                            ? employeetrack.TrackName
                            : employeetrack.TrackNameEn;
                        model.TrackCode = employeetrack.TrackId ?? 0;
                    }
                }
            }
            // The employee list is scoped by the user's sections, employees and location, and by
            // the codes of all the user's locations.
            var employeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
			// The config value is parsed with Convert.ToBoolean, so text reading true or false in
			// any case is accepted, null gives false and any other text throws. True lists
			// GetEmployees for the current country minus the user's own employee; false lists
			// GetAll with the same search.
			if (Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewEmployeesRequestStaffReplacementsIsActiveOnly").ConfigValue))
				ViewBag.Employees = empRepository.GetEmployees(employeeSearch, CurrentCountry).Where(p => p.EmployeeCode != CurrentUser.EmployeeCode);
			else
				ViewBag.Employees = empRepository.GetAll(employeeSearch);
            LookupRepository resignationReasonsRepository = new LookupRepository(ConnectionString, CurrentLanguage);
            // Resignation reasons go to the view as a lookup list alongside the employees.
            ViewBag.ResignationReasons = resignationReasonsRepository.GetResignationReasons();
            // Ajax calls get the partial form; direct navigation gets the full view.
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }


        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(NewEmployeesRequestModel model)
        {
            // Model-state errors are returned before any API call is made.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }

            if (model.NewEmployeesRequestCode.HasValue)
            {
                // The edit rule is checked against the request details from the API. A request
                // with an approval, a MainType other than 0 or another creator is refused with the
                // can't-edit message.
                var newEmployeesrequestResponse = await _appWfService.GetNewEmployeesRequestDetails(model.NewEmployeesRequestCode.Value);
                var request = newEmployeesrequestResponse.Response;
                if (!(!request.HaveAnyApproval && request.MainType == 0 && request.CreatedBy == CurrentUser.UserCode))
                {
                    return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }

            // A null list passes, but one replacement without a separation date rejects the whole
            // save.
            if (model.StaffReplacements != null && model.StaffReplacements.Any(p => !p.SeparationDate.HasValue))
            {
                return Json(new { status = false, message = NewEmployeesRequestRes.SeparationDateRequired });
            }

            string message = string.Empty;
            List<EmployeeModel> toMailingList = new List<EmployeeModel>();
            var isAdd = !model.NewEmployeesRequestCode.HasValue;
            List<int> userIdz = new List<int>();
            // The named attachment is located by the base-controller helper. If the file exists,
            // its bytes travel inside the model as Base64. If it is missing, the save goes on
            // without attachment content.
            if (!string.IsNullOrEmpty(model.FileName))
            {
                var localStorageManagement = new LocalStorageManagement();
                string sourceFile = GetWorkFlowSourceFileAttachment(model.FileName);
                if (System.IO.File.Exists(sourceFile))
                {
                    byte[] bitBlobAttachment = localStorageManagement.ReadFile(sourceFile);
                    model.FileBase64 = Convert.ToBase64String(bitBlobAttachment);
                }
            }

            WebApiResponse<int> response;
            // A model with a code is edited and one without a code is added. A failed call returns
            // the API's message.
            if (model.NewEmployeesRequestCode.HasValue)
            {
                response =await _appWfService.EditNewEmployeesRequest(model,model.NewEmployeesRequestCode);
            }
            else
            {
                response = await _appWfService.AddNewEmployeesRequest(model);
            }
            if (!response.IsSucceded)return Json(new { status = false, message = response.Message });
			// The hub is started only after a successful save.
			this.StartWorkFlowHub(RequestType.NewEmployeesRequest);
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
            return Json(new { status = response.IsSucceded, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            try {
				
                var response= await _appWfService.RemoveNewEmployeesRequest(id);
				// A failed API reply passes its own message back. Exceptions are logged with their
				// full text and reported as a general error, and the hub starts only on success.
				if (response.IsSucceded)
				{
					status = true;
					message = ValidationMessageRes.DeleteSuccess;
				}
				else
				{
					status = false;
					message = response.Message;
				}
			}
			catch (Exception ex)
			{
				status = false;
				message = ValidationMessageRes.GeneralError;
				BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Delete New Employees Request Error", false);
			}
            if (status) this.StartWorkFlowHub(RequestType.NewEmployeesRequest);
			return Json(new { status, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status;

            try
            {
                // Cancellation uses a dedicated API call that takes only the id. Success gives the
                // localized cancel message and failure gives the API's message.
                var cancelResponse = await _appWfService.CancelNewEmployeesRequest(id);
                var result = cancelResponse.Response;
                if (cancelResponse.IsSucceded)
                {
                    status = true;
                    message = NewEmployeesRequestRes.CancelNewEmployeesSuccess;
                }
                else
                {
                    status = false;
                    message = cancelResponse.Message;
                }

            }

            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Cancel New Employees Request Error", false);
            }
            if (status) this.StartWorkFlowHub(RequestType.NewEmployeesRequest);
            return Json(new { status, message});
        }

        public ActionResult NewEmployeesRequestSignatures(int id)
        {
            // Signatures are read from the repository directly, not through the API service, and
            // Ajax calls get the partial view.
            NewEmployeesRequestSignatureRepository repo = new NewEmployeesRequestSignatureRepository(ConnectionString, CurrentLanguage);
            List<NewEmployeesRequestSignatureModel> RequestSignatures = repo.GetNewEmployeesRequestSignatures(id);
            if (Request.IsAjaxRequest()) return PartialView(RequestSignatures);
            return View(RequestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response =await _appWfService.GetNewEmployeesRequestDetails(id);
            NewEmployeesRequestModel model = response.Response;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Each staff replacement gets the same per-row contract-expiry lookup as the edit
            // form.
            if (model.StaffReplacementNavigation.Count > 0)
            {
                foreach (StaffReplacementModel contractExpireDate in model.StaffReplacementNavigation)
                {
                    contractExpireDate.ContractExpireDate = empRepository.GetEmployeesContractExpireDate(contractExpireDate.EmployeeCode);
                }
            }
            if (Request.IsAjaxRequest()) return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// Returns one employee's contract expiry date, as the string the repository gives, as JSON
        /// with GET allowed.
        /// </summary>
        public JsonResult GetEmployeesContractExpireDate(int employeeCode)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            string ContractExpireDate = repository.GetEmployeesContractExpireDate(employeeCode);
            return Json(ContractExpireDate, JsonRequestBehavior.AllowGet);
        }


    }
}
