/*
 * Controller for the loan-request signature workflow. It shows the signing index with the
 * comment-mandatory flags from the request type, serves grid pages through the workflow API and
 * card views through a local repository, and builds the signing page from encrypted ids. Its batch
 * save checks each row, turns its uploaded files into base64, optionally checks email recipients
 * on the last step, saves the row through the API, and sums the per-row results into one JSON
 * reply. The API service gets its header data for the loan request type in the constructor, before
 * any action calls it.
 */
#region using

using ERPWeb.Helper;
using BLL.Personal;
using BLL.Base;
using BLL.Logging;
using BLL.Common;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Models.Logging;
using Models.Personal;
using Models.Personal.Resources;
using Models.WorkFlow.Resources;
using SST.Integration;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;
using Models.WorkFlow;
using AutoMapper;
using SST.Integration.Dto;
using Models.WorkFlow.ApiDto; 

#endregion

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class LoanRequestSignatureApiController : WorkFlowBaseController
    {
        /// <summary>
        /// The enum and int forms of the same request type; API calls that take an int use the
        /// second.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.LoanRequest;
        private const int RequestTypeInt = (int)RequestType.LoanRequest;
        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// Peek reads the cached grid result without marking it for removal, so it survives into
        /// the next request. A missing or wrongly typed entry yields an empty result instead of
        /// null.
        /// </summary>
        private PagingResult<LoanRequestSignatureGridModel> LoanRequestSignaturesModel
        {
            get { return TempData.Peek("LoanRequestSignatureGridModel") as PagingResult<LoanRequestSignatureGridModel> ?? new PagingResult<LoanRequestSignatureGridModel>(); }
            set { TempData["LoanRequestSignatureGridModel"] = value; }
        }

        #region Ctor

        public LoanRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Stamps every later API call made through this service instance with the loan request
            // type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData((int)RequestTypeEnum);
        }

        #endregion

        #region Index

        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            // make sure user is authorized
            if (!CommonHelper.CheckAuthorization((int)WorkFlowPrivileges.ViewLoanRequestSignature))
                return View(UnAuthorized);

            // Only a null response object is treated as an API failure here; the flags below are
            // then read from its Response.
            WebApiResponse<ApiRequestTypeModel> response = await _apiWFService.GetRequestType(RequestTypeInt);

            if (response == null)
                return View(ApiResponseFailure);

            var requestType = response.Response;

            // The view uses these to decide whether a comment is required when refusing or
            // approving.
            ViewBag.SignatureRefusedCommentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            if (requestId != null)
            {
                // The id is put in the ViewBag only when one is supplied, so the view can tell a
                // direct link from a plain visit.
                ViewBag.RequestId = requestId;
            }

            return View();
        }

        #endregion

        #region loan_Read

        public async Task<ActionResult> LoanRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // Turns Kendo's page, sort and filter request into the paging request the API expects.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // Overwrites any user id sent by the client, so the search is always limited to the
            // signer who is logged in.
            searchModel.SrchUserId = CurrentUser.UserCode;

            WebApiResponse<PagingResult<LoanRequestSignatureGridModel>> response = await _apiWFService.GetLoanRequestSignaturesByUser(searchModel);

            // Caches the page in TempData through the property so later requests can Peek it.
            LoanRequestSignaturesModel = response.Response;

            // Falls back to an empty result when the API returned no Response.
            return Json(ConvertPagingResultToDataSourceResult(LoanRequestSignaturesModel ?? new PagingResult<LoanRequestSignatureGridModel>()), JsonRequestBehavior.AllowGet);

        }
        #endregion
        #region LoadDataInCard

        public ActionResult LoadDataInCard(RequestSearch searchModel)
        {
            searchModel.SrchUserId = CurrentUser.UserCode;

            // Reads straight from the database with the controller's connection and language, not
            // through the API.
            LoanRequestSignatureRepository repository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
            TempData["LoanRequestSignatures"] = repository.GetLoanRequestByUser(searchModel);


            List<LoanRequestModel> LoanRequestSignatures = repository.GetLoanRequestByUser(searchModel);
            List<Dictionary<string, string>> dicList = new List<Dictionary<string, string>>();
            // Each loan becomes one card as a label-to-text dictionary. "Code", "EmpCode",
            // "EmpName" and "RequestId" are fixed keys, while the rest are localized labels.
            // Dictionary.Add throws if two labels resolve to the same text.
            LoanRequestSignatures.ToList().ForEach(p =>
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("Code", p.LoanRequestSignatureId.ToString());
                d.Add("EmpCode", p.EmployeeId.ToString());
                d.Add("EmpName", p.EmployeeName);
                d.Add(LoanRequestRes.LoanDateLabel, p.RequestDate.ToString("yyyy-MM-dd"));
                d.Add(LoanRequestRes.LoanTypeLabel, p.LoanType);
                d.Add(LoanRequestRes.LoanAmountLabel, p.LoanAmount.ToString());
                d.Add(LoanRequestRes.NumberOfInstallmentLabel, p.NumberOfInstallments.ToString());
                d.Add(LoanRequestRes.RequestDateLabel, p.RecordAddDate.ToString("yyyy-MM-dd"));
                d.Add(LoanRequestRes.TrackApprovalLabel, p.DepartmentApprovalName);
                // A MainType of 0 is shown as a request; any other value is shown as a canceled
                // request.
                d.Add(WFCommonRes.Type, p.MainType == 0 ? WFCommonRes.Request : WFCommonRes.CanceledRequest);
                d.Add("RequestId", p.LoanRequestId.ToString());
                dicList.Add(d);

            });
            // Four Bootstrap columns per card, with edit and delete buttons shown.
            CardIndexModel model = new CardIndexModel { BootstrabColumnCardSize = 4, IsShowDeleteButton = true, IsShowEditButton = true, DataDictionary = dicList };

            return PartialView("_CardSignatureIndexWF", model);
        }
        #endregion

        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            var privilegeCode = WorkFlowPrivileges.AddLoanRequestSignature;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);


            // ID in LoanRequestSignature Table
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            // Both ids arrive encrypted in the URL. Convert.ToInt32 throws if the decrypted text
            // is not numeric.
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            // One call returns the loan request with its signatures, the employee, the comment
            // flags and the attached files.
            WebApiResponse<LoanRequestSignaturePrepareModel> requestResponse = await _apiWFService.PrepareLoanRequestsSignatures(id, requestId);

            var result = requestResponse.Response;

            var loanRequest = result.LoanRequest;

            // Finds this signer's row among the request's signatures, so its step number can be
            // shown and posted back.
            var sig = loanRequest.LoanRequestSignatures.FirstOrDefault(x => x.LoanRequestSignatureId == id);

            ViewBag.StepNumber = sig.StepNumber;
            ViewBag.TrackIsOrdered = loanRequest.TrackIsOrdered;

            var employeeInfo = result.Employee;

            //get the image of the user
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.LoanRequest = loanRequest;

            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;

            // The defaults hide the salary. They change only when the requester is among the
            // current user's full-option employees.
            ViewBag.TotalSalary = 0;
            ViewBag.ShowTotalSalary = false;
            //for showing totalsalary info only to managers
            if (CurrentUser.UserEmployeesFullOption.Contains(loanRequest.EmployeeId))
            {
                ViewBag.ShowTotalSalary = true;
                ViewBag.TotalSalary = loanRequest.TotalSalary;
            }

            ViewBag.CalculationNumbers = CommonHelper.GetCalculationNumber();

            ViewBag.Months = CommonHelper.GetMonths();
            // The year list offered by the view comes from GetNextYears with an argument of 1.
            ViewBag.Years = CommonHelper.GetNextYears(1);

            // Only the ids, step and dates are carried in the posted model; the rest of the page
            // data travels through the ViewBag.
            var model = new LoanRequestSignatureApiModel
            {
                LoanRequestSignatureId = id,
                LoanRequestId = requestId,
                StepNumber = sig.StepNumber,
                RecordAddDate = loanRequest.RecordAddDate,
                RequestDateHijri = loanRequest.RequestDateHijri,
                RequestSignaturesFiles = result.RequestSignaturesFiles
            };
            return View(model);

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<LoanRequestSignatureApiModel>))]
        public async Task<ActionResult> Save(List<LoanRequestSignatureApiModel> lstRequestSignatureModel)
        {
            var privilegeCode = WorkFlowPrivileges.EditLoanRequestSignature;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            // anyException marks any failed row and anySaved marks any saved row, while message
            // keeps the most recent message. For example, with three rows where one fails the
            // email check and two save, both flags are true and the reply is a success with the
            // partial-error text. An empty list sets neither flag and ends in plain success.
            bool anyException = false;
            bool anySaved = false;
            var message = string.Empty;

            // check if any row has neither approval nor rejection
            if (lstRequestSignatureModel.Any(p => p.Approved == (int)RequestSignatureReply.None))
                return Json(new { Status = false, Message = ValidationMessageRes.SelectAnotherOption });

            // Fetched once before the loop; its SendEmailNotification setting applies to every
            // row.
            WebApiResponse<ApiRequestTypeModel> responseRequestType = await _apiWFService.GetRequestType(RequestTypeInt);

            ApiRequestTypeModel requestType = responseRequestType.Response;

            // These repositories are shared by all rows and used only by the email check.
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                // The try sits inside the loop, so an exception ends only its own row; it is
                // logged and counted as a failure.
                try
                {
                    #region upload of request con_signature file

                    if (requestSignatureModel.RequestSignaturesFiles?.Any() ?? false)
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();

                        requestSignatureModel.RequestSignaturesFiles.ForEach(p =>
                        {
                            // attachments are kept directly in the attachment folder by file name only
                            if (!string.Equals(Path.GetFileName(p.FileName), p.FileName, StringComparison.Ordinal))
                                return;

                            // Resolves the file name to its path in the workflow attachment
                            // folder.
                            var fileLocation = GetWorkFlowSourceFileAttachment(p.FileName);

                            if (System.IO.File.Exists(fileLocation))
                            {
                                // The bytes go into the model as base64 for the API, and the local
                                // copy is then deleted. A file that is not present is sent without
                                // content.
                                var fileDataBytes = _localStorageManagement.ReadFile(fileLocation);
                                p.Filebase64 = Convert.ToBase64String(fileDataBytes, 0, fileDataBytes.Length);
                                System.IO.File.Delete(fileLocation);
                            }
                        });

                    }

                    #endregion

                    if (requestSignatureModel.Approved != (int)RequestSignatureReply.None)
                    {
                        // The signature time is the client's local time, converted from UTC.
                        requestSignatureModel.SignatureDate = GetClientDateTime(DateTime.UtcNow);
                        #region Check SendEmailAfterTrackToUserType with request

                        bool status = true;
                        if (requestType.SendEmailNotification)
                        {
                            // Loads the full request so the check can compare this signature's
                            // step with the last step.
                            WebApiResponse<LoanRequestApiModel> getLoanresponse = await _apiWFService.GetLoanRequest(requestSignatureModel.LoanRequestId);
                            var request = getLoanresponse.Response;
                            // The check can clear status and set message; continue then skips
                            // saving this row but still counts it as failed.
                            CheckSendEmailAfterTrackToUserType(request, ref message, empRepository, trackRepo, requestSignatureModel, ref status);
                            if (!status)
                            {
                                anyException = true;
                                continue;
                            }
                        }

                        #endregion
                        WebApiResponse<int> response = await _apiWFService.SaveLoanRequestSignature(requestSignatureModel);

                        int result = response.Response;
                        status = response.IsSucceded;
                        // Using |= means one saved row is enough to avoid the all-failed reply.
                        anySaved |= status;
                        message = response.Message;
                        if (!status)
                            anyException = true;
                    }

                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Information, "Save Loan Request Signature Error", false);

                }
            }

            // Reached only when no row was saved and at least one failed; it returns the last
            // message, or the generic failure text if there is none.
            if (anyException && !anySaved)
            {
                return Json(new
                {
                    Status = false,
                    Message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message
                });
            }

            // Workflow listeners are notified whenever the batch did not fail completely.
            StartWorkFlowHub(RequestType.LoanRequest);

            if (anyException)
            {
                return Json(new
                {
                    Status = true,
                    Message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows,
                });
            }

            return Json(new
            {
                Status = true,
                Message = ValidationMessageRes.SaveSuccessWithSendingEmail,
            });
        }

        /// <summary>
        /// Check SendEmailAfterTrackToUserType with request before save
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <param name="empRepository"></param>
        /// <param name="trackRepo"></param>
        /// <param name="requestSignatureModel"></param>
        /// <param name="status"></param>
        private static void CheckSendEmailAfterTrackToUserType(LoanRequestApiModel request, ref string message, EmployeeRepository empRepository,
            TrackRepository trackRepo, LoanRequestSignatureApiModel requestSignatureModel, ref bool status)
        {
            // The track holds the list of user types to email and the flag that lets a missing
            // recipient be skipped.
            TrackModel track = trackRepo.GetById(request.TrackCode);
            // Max throws on a request with no signatures, and a missing signature makes the next
            // line throw. The caller's per-row try catches both.
            int maxstep = request.LoanRequestSignatures.Select(x => x.StepNumber).Max();
            int signatureStep =
                request.LoanRequestSignatures.FirstOrDefault(x => x.LoanRequestSignatureId == requestSignatureModel.LoanRequestSignatureId)
                    .StepNumber;
            // Applies only when this signature is on the highest step, the last one in the track,
            // and the track lists user types.
            if (maxstep == signatureStep && (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes)))
            {
                // A list such as "2,5" becomes [2, 5]; a non-numeric entry makes int.Parse throw.
                var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                foreach (int userType in userTypes)
                {
                    // Looks up the employee who has this user type in relation to the requester.
                    var employee = empRepository.GetEmployeeByUserType(request.EmployeeId, userType);
                    // The loop does not stop at the first missing employee. Any missing one fails
                    // the row unless the track allows skipping.
                    if (employee == null && !track.SkippSendEmailAfterTrack)
                    {
                        status = false;
                        message = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;

                    }
                }
            }
        }
        #endregion        

    }

}
