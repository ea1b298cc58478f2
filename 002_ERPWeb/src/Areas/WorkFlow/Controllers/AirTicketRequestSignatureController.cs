/*
 * Handles the air-ticket request signature workflow: listing the current user's pending
 * signatures, showing and saving a signature decision, and managing the travel offers attached to
 * a request. Every action goes through the injected workflow API service, whose integration header
 * is stamped with the air-ticket request type in the constructor before any action runs. The
 * signature page is built from one combined request-details call. Offer actions add, edit, delete,
 * recommend, select and display offers and their files, answering either with a view or with a
 * JSON object of status and message. Offer files uploaded to a temporary folder are inlined as
 * base64 and removed from disk before the offer is sent to the API.
 */
using AutoMapper;
using BLL.Base;
using BLL.Personal;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.ERP;
using Models.Logging;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using EmployeeModel = Models.Personal.EmployeeModel;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class AirTicketRequestSignatureController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.AirTicketRequest;
        private const int RequestTypeInt = (int)RequestType.AirTicketRequest;
        private readonly IApiWorkFlowService _apiWorkFlowService;
        /// <summary>
        /// Kept in TempData and read with Peek, so the value is not marked for removal and survives
        /// later requests; it reads as false when the key was never set.
        /// </summary>
        bool AirTicketTrackIsOrdered
        {
            get
            {
                return (bool)(TempData.Peek("AirTicketTrackIsOrdered") ?? false);
            }
            set
            {
                TempData["AirTicketTrackIsOrdered"] = value;
            }
        }
        public AirTicketRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Stamps the request type into the shared integration manager's header data so every
            // later API call from this controller carries the air-ticket type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData((int)RequestType.AirTicketRequest);
        }

        #region Main Actions

        [Audit]
        [SSTAuthorizationActionFilterBeforeAttribute]
        public async Task<ActionResult> Index(int? requestId)
        {
            // Loads the request-type settings only to learn whether a refusal comment is
            // mandatory. A null response ends the action with the failure view.
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType((int)RequestType.AirTicketRequest);

            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            else
                ViewBag.SignatureRefusedComentMandatory = requestTypeResponse.Response.SignatureRefusedComentMandatory;
            // An optional request id is passed through to the view so it can open a specific
            // request; without one the view lists everything.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }



        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AirTicketRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // User id and request type are overwritten on the server, so whatever the client
            // posted for them is ignored and the grid only shows this user's air-ticket
            // signatures.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = (int)RequestType.AirTicketRequest;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetAirTicketRequestSignaturesByUser(searchModel);

            PagingResult<AirTicketRequestSignatureGridModel> AirTicketSignaturesList = response.Response;

            // A null page from the API becomes an empty paging result, so the grid receives zero
            // rows instead of failing on null.
            if (AirTicketSignaturesList is null)
                AirTicketSignaturesList = new PagingResult<AirTicketRequestSignatureGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(AirTicketSignaturesList), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Air Ticket Request Signature


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId, string strAirTicketConditionCode)
        {
            // All three ids arrive encrypted for use in URLs. Convert.ToInt32 turns a null string
            // into 0 and throws on non-numeric text, so a bad token fails the action.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var airTicketConditionCode = Convert.ToInt32(EncryptionManager.DecryptUrl(strAirTicketConditionCode));



            AirTicketRequestSignatureModel model = new AirTicketRequestSignatureModel
            {
                AirTicketRequestSignatureCode = id,
                AirTicketRequestCode = requestId,
                AirTicketConditionCode = airTicketConditionCode
            };


            // One call returns the request, its signatures, the consumed ticket, the employee and
            // the request-type settings; everything below reads from this result.
            var response = await _apiWorkFlowService.GetAirTicketRequestCustom(requestId);

            AirTicketRequestDetails result = response.Response;

            SaveAirTicketModel ConsumedAirTicket = result.ConsumedAirTicket;
            AirTicketRequestModel request = result.AirTicketRequestNavigation;
            // The signature being answered is looked up by its code among the request's
            // signatures; when it is not found the step number falls back to 0.
            AirTicketRequestSignatureModel signature = request.AirTicketRequestSignatures.FirstOrDefault(p => p.AirTicketRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            model.ConsumedAirTicket = ConsumedAirTicket;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            EmployeeModel employeeInfo = result.EmployeeInfo;
            var requestType = result.RequestTypeCodeNavigation;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureRefusedComentMandatory;
            AirTicketRequestModel airTicketRequestModel = request;
            // A MainType of 1 sets the IsCancle flag for the view; other values leave it unset.
            if (airTicketRequestModel.MainType == 1)
            {
                ViewBag.IsCancle = true;
            }
            ViewBag.RequestModel = airTicketRequestModel;

            // The employee photo is fetched separately and attached before the employee is handed
            // to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;
            // Balance and agreement amounts are filled in only for voucher requests. The balance
            // is the sum of the adult, child and infant close amounts, e.g. 300 + 150 + 50 gives
            // 500; with no consumed ticket it keeps its default.
            if (airTicketRequestModel.IsVoucher)
            {
                if (model.ConsumedAirTicket != null)
                {

                    model.AmountBalance =
                      (decimal)((model.ConsumedAirTicket.AdultCloseAmount + model.ConsumedAirTicket.ChildCloseAmount + model.ConsumedAirTicket.InfantCloseAmount));

                }

                // When the request has no agreed amount yet, the computed balance is proposed as
                // the agreement; otherwise the stored agreement is kept.
                if (airTicketRequestModel.AmountAgreement == null)
                {
                    model.AmountAgreement = model.AmountBalance;
                }
                else
                {
                    model.AmountAgreement = airTicketRequestModel.AmountAgreement;
                }
            }
            // Ajax calls get the partial view for a popup; direct navigation gets the full page.
            if (Request.IsAjaxRequest() == true)
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AirTicketRequestSignatureModel model)
        {
            var message = string.Empty;
            try
            {
                // An Approved value of 0 means no decision was chosen, so nothing is sent to the
                // API.
                if (model.Approved != 0)
                {
                    // The signature is timestamped with the client's local time, stored as a date,
                    // an HH:mm:ss string and a Hijri date, and attributed to the signed-in user.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;

                    bool status = false;

                    var response = await _apiWorkFlowService.SaveAirTicketRequestSignature(model);
                    status = response.IsSucceded;

                    if (status)
                    {
                        // After a successful save the workflow hub is notified for this request
                        // type, and the reply says emails are being sent.
                        StartWorkFlowHub(RequestType.AirTicketRequest);
                        status = true;
                        message = ValidationMessageRes.SaveSuccessWithSendingEmail;
                    }
                    else
                    {
                        status = false;

                        message = response.Message;
                    }

                    if (status)
                        return Json(new { status, message }, JsonRequestBehavior.AllowGet);
                }
                // Reached when Approved is 0 or the save did not succeed.
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption }, JsonRequestBehavior.AllowGet);

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Fatal, "Save Air Ticket Request Signature Error", false);
            }

            // Reached only after an exception. A message already set before the failure is
            // returned; otherwise the general error text is used.
            return Json(new
            {
                status = false,
                message = !string.IsNullOrEmpty(message) ? message : ValidationMessageRes.GeneralError
            }, JsonRequestBehavior.AllowGet);
        }
        #endregion 

        #region  Air Ticket Offer
        public async Task<ActionResult> AirTicketOffer_Read([DataSourceRequest] DataSourceRequest request, int airTicketRequestCode)
        {
            var response = await _apiWorkFlowService.GetAirTicketOfferByAirTicketRequestCode(airTicketRequestCode);
            List<AirTicketOfferModel> airTicketOffers = response.Response;

            // Kendo applies the grid's paging, sorting and filtering in memory to the full list of
            // offers returned for the request.
            return Json(airTicketOffers.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AirTicketOfferSave(int? id, int airTicketRequestCode, int airTicketConditionCode)
        {
            // The client's current time is used as the default for most dates of a new offer.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            var requestResponse = await _apiWorkFlowService.GetAirTicketRequestDetails(airTicketRequestCode);
            AirTicketRequestModel airTicketRequestModel = requestResponse.Response;


            // Passenger counts and airline names from the request are given to the form so the
            // offer can be entered against them.
            ViewBag.AdultsCount = airTicketRequestModel.AdultsCount;
            ViewBag.ChildrensCount = airTicketRequestModel.ChildrensCount;
            ViewBag.InfantsCount = airTicketRequestModel.InfantsCount;
            ViewBag.GoingAirlineName = airTicketRequestModel.GoingAirlineName;
            ViewBag.BackAirlineName = airTicketRequestModel.BackAirlineName;


            AirTicketOfferModel model;
            // With an id the stored offer is edited; without one a new offer is prefilled:
            // going-from date from the request's ticket date, the other dates set to now with
            // matching Hijri dates, and the going airline taken from the request.
            if (id != null)
            {
                var response = await _apiWorkFlowService.GetAirTicketOffer(id.GetValueOrDefault());
                model = response.Response;
            }
            else
            {
                model = new AirTicketOfferModel();
                model.AirTicketRequestCode = airTicketRequestCode;
                model.GoingFromDate = airTicketRequestModel.TicketFromDate; model.GoingFromDateHijri = airTicketRequestModel.TicketFromDateHijri;
                model.GoingToDate = clientDateTime; model.GoingToDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.BackFromDate = clientDateTime; model.BackFromDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.BackToDate = clientDateTime; model.BackToDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.OfferGoingAirlineCode = airTicketRequestModel.GoingAirlineCode;
            }


            // The condition code from the query is applied to both new and loaded offers, since
            // the form and the POST validation depend on it.
            model.AirTicketConditionCode = airTicketConditionCode;


            if (Request.IsAjaxRequest() == true)
            {
                return PartialView(model);
            }

            return View(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AirTicketOfferSave(AirTicketOfferModel model)
        {
            // Validation errors are returned as JSON before any file or API work is done.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() }, JsonRequestBehavior.AllowGet);
            }

            // Only for condition code 7, the return departure may not be before the going arrival
            // date.
            if (model.AirTicketConditionCode == 7 && model.BackFromDate < model.GoingToDate)
            {
                return Json(new { status = false, message = global::Models.WorkFlow.Resources.AirTicketRequestRes.BackFromDateGreaterThanGoingToDate }, JsonRequestBehavior.AllowGet);
            }
            try
            {
                // Each attached file that still exists in the temporary folder is read, stored on
                // the model as base64 and deleted from disk. This happens before the API call, so
                // the temporary copies are gone even if the save then fails. Paths that no longer
                // exist are left without file content.
                if (model.WfAirTicketOfferFiles?.Any() == true)
                {
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                    model.WfAirTicketOfferFiles.ForEach(p =>
                    {
                        string filePath = GetWorkFlowSourceFileAttachment(p.FilePath);
                        if (System.IO.File.Exists(filePath))
                        {
                            byte[] filebytes = _localStorageManagement.ReadFile(filePath);
                            p.Filebase64 = Convert.ToBase64String(filebytes, 0, filebytes.Length);
                            System.IO.File.Delete(filePath);
                        }
                    });
                }

                bool success = false;

                // A null offer code means a new offer and calls Add; any code calls Edit with that
                // code.
                if (model.AirTicketOfferCode != null)
                {
                    var response = await _apiWorkFlowService.EditAirTicketOffer(model, model.AirTicketOfferCode);
                    success = response.IsSucceded;
                }
                else
                {
                    var response = await _apiWorkFlowService.AddAirTicketOffer(model);
                    success = response.IsSucceded;
                }

                string message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                return Json(new { status = success, message = message }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Fatal, "Save Air Ticket Offer Error", false);
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]

        public async Task<ActionResult> AirTicketOfferDelete(int id)
        {
            // Every outcome, including an exception, sets both status and message, so the JSON
            // reply always carries a message.
            bool status = false; string message;
            try
            {
                var response = await _apiWorkFlowService.RemoveAirTicketOffer(id);

                if (response.IsSucceded)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }

                message = status ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;
            }
            catch (Exception e)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Fatal, "Delete Air Ticket Offer Error", false);
            }

            return Json(new { status = status, message = message }, JsonRequestBehavior.AllowGet);
        }

        public  ActionResult ShowAirTicketOfferFile(int code, string filePath)
        {
            try
            {
                // The offer folder is the branch's workflow folder plus AirTicketOffer and the
                // code padded to seven digits, e.g. code 42 gives the folder 0000042.
                var offerFolder = Path.Combine(CommonHelper.SelectedBranch.WorkFlowFolder + "/" + "AirTicketOffer", code.ToString("0000000"));
                var fullPath = Path.Combine(offerFolder, filePath);

                // A file name that resolves outside the offer folder, such as one containing ..\,
                // returns empty content instead of a file.
                if (!IsInsideFolder(offerFolder, fullPath))
                    return Content(string.Empty);

                // The MIME type is inferred from the file extension, and the given file name is
                // also used as the download name.
                return File(fullPath, MimeMapping.GetMimeMapping(filePath), filePath);

            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Fatal, "Show Air Ticket Offer File Error", false);
            }

            return Content(string.Empty);
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // Both paths are made absolute first. The folder always ends with one separator, so a
            // sibling such as 0000042x does not pass the prefix test for 0000042. The comparison
            // ignores case.
            var folderFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var pathFull = Path.GetFullPath(path);
            return pathFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AirTicketOfferRecommend(int id, bool isRecommended)
        {
            bool status;
            string message;
            try
            {
                // Sets or clears the recommended flag of the offer according to isRecommended; the
                // reply reports only success or failure.
                var response = await _apiWorkFlowService.AddAirTicketRecomment(id, isRecommended);


                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }
            }
            catch (Exception e)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Fatal, "Recommend Air Ticket Offer Error", false);
            }

            return Json(new { status = status, message = message }, JsonRequestBehavior.AllowGet);
        }



        [HttpPost]
        [SSTAuthorizationActionFilterBefore]

        // to select travel agenct offer to sholw for  employee
        public async Task<ActionResult> AirTicketOfferSelect(int id)
        {
            bool status;
            string message;
            try
            {
                // On success or failure the reply uses the offer-selection messages rather than
                // the general save messages.
                var response = await _apiWorkFlowService.AddAirTicketOfferSelected(id);


                if (response.IsSucceded)
                {
                    status = true;
                    message = global::Models.WorkFlow.Resources.AirTicketRequestRes.MsgSelectOfferSuccess;
                }
                else
                {
                    status = false;
                    message = global::Models.WorkFlow.Resources.AirTicketRequestRes.MsgSelectOfferFailed;
                }
            }
            catch (Exception e)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Fatal, "Select Air Ticket Offer Error", false);
            }

            return Json(new { status = status, message = message }, JsonRequestBehavior.AllowGet);
        }


        public async Task<ActionResult> AirTicketOfferDetails(int id, int airTicketConditionCode)
        {

            // Loads the full offer details. The condition code from the caller is then applied to
            // the model, as in the edit form.
            var response = await _apiWorkFlowService.GetAirTicketOfferDetails(id);

            AirTicketOfferModel model = response.Response;


            model.AirTicketConditionCode = airTicketConditionCode;


            if (Request.IsAjaxRequest() == true)
            {
                return PartialView(model);
            }

            return View(model);
        }


        public async Task<ActionResult> AirTicketOfferSelectedDetails(int airTicketOfferCode)
        {
            // Shows a single offer by its code using the same lookup as the edit form, without
            // applying any condition code.
            var response = await _apiWorkFlowService.GetAirTicketOffer(airTicketOfferCode);
            AirTicketOfferModel model = response.Response;


            if (Request.IsAjaxRequest() == true)
            {
                return PartialView(model);
            }

            return View(model);

        }

        #endregion 

    }
}
