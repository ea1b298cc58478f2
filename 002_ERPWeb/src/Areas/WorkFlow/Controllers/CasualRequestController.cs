/*
 * Handles casual workflow requests by passing every action to the injected API workflow service
 * and turning its answers into views or JSON for the Kendo grid and forms. The constructor stamps
 * header data for the casual request type on the service's integration manager before any action
 * runs. Search, the edit form, save, delete, cancel, signature and detail actions all go through
 * that one service. Save, delete and cancel call StartWorkFlowHub for the casual request type only
 * after the service reports success.
 */
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base.Resources;
using ERPWeb.Helper;
using BLL.Base;
using System.Security.Cryptography;
using System.Web;
using Models.AdminComm;
using SSTWebClients;
using System.Collections.Generic;
using BLL.WorkFlow;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Personal;
using Models.Personal.Resources;
using Models.ERP;
using ERPWeb.Models;
using Models.SSTWebClients;
using AutoMapper;
using Microsoft.Web.Administration;
using SST.Integration;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class CasualRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The enum value and its int form name the same request type; the int form feeds the
        /// search filter and the employee track lookup.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.CasualRequest;
        private const int RequestTypeInt = (int)RequestType.CasualRequest;
        private readonly IApiWorkFlowService apiWfService ;

        public CasualRequestController(IApiWorkFlowService _ApiWfService)
        {
            apiWfService = _ApiWfService;
            // Runs once per controller instance, so every service call below carries the casual
            // request type in its header data.
            apiWfService._integrationManager.HeaderData = HeaderData.CreateHeaderData((int)RequestType.CasualRequest);
        }

        #region ----views

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CasualRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type filters are overwritten here, so a client cannot widen the
            // grid to other users or other request types.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await apiWfService.GetSearchCasualRequest(searchModel);
            var result = response.Response;
            // A null service result becomes an empty paging result, so the grid gets an empty data
            // set rather than a null.
            if (result==null)
            {
                 result = new SSTArchitectureBase.Paging.PagingResult<global::Models.WorkFlow.CasualRequestGridDto>();

            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // One client-local timestamp drives every date stamp below, and each Hijri field is
            // converted from that same value so the two calendars agree.
            System.DateTime datenow = this.GetClientDateTime(System.DateTime.UtcNow);
            global::Models.WorkFlow.ApiCasualRequestModel model;

            if (id.HasValue)
            {
                // The detail response is used without a null check before its audit fields are
                // overwritten.
                var response = await apiWfService.CasualRequestGetDetails(id.Value);
                model = response.Response;
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = datenow;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(datenow);
                // Any one condition locks the form: for example, a request with no approvals made
                // by another user still gets CantEdit, as does the current user's own request once
                // any approval exists or when it is not an original request.
                if (model.HaveAnyApproval || model.MainType != (byte)MainRequestType.OriginalRequest || !(model.CreatedBy == CurrentUser.UserCode))
                {
                    model.CantEdit = true;
                }
            }
            else
            {
                model = new global::Models.WorkFlow.ApiCasualRequestModel();
                // A new request starts as an original request with no department or HR reply,
                // created by the current user, and with an event range that begins and ends on
                // today's client date.
                model.MainType = (byte)MainRequestType.OriginalRequest;
                model.DepartmentApproval = (byte)RequestSignatureReply.None;
                model.HRApproval = (byte)RequestSignatureReply.None;
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = datenow;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(datenow);
                model.EventDateFrom = datenow;
                model.EventDateFromHijri = DateUtilities.ConvertDateToHijri(datenow);
                model.EventDateTo = datenow;
                model.EventDateToHijri = DateUtilities.ConvertDateToHijri(datenow);
                // The track lookup runs only for users with an employee code; other users get a
                // new model with no track name or code set.
                if (CurrentUser.EmployeeCode != null)
                {
                    var employeeTrackresponse = await apiWfService.GetEmployeeTrack((int)CurrentUser.EmployeeCode, RequestTypeInt, false);
                    var employeetrack = employeeTrackresponse.Response;
                    if (employeetrack != null)
                    {
                        // The track name follows the UI language: Arabic gets TrackName, and every
                        // other language gets TrackNameEn.
                        model.TrackName = CurrentLanguage == Languages.Arabic ? employeetrack.TrackName : employeetrack.TrackNameEn;
                        // A missing TrackId becomes 0 as the track code.
                        model.TrackCode = employeetrack.TrackId.GetValueOrDefault();
                    }
                }


            }
            // Section, position and budget lists are loaded for both new and existing requests
            // from the user's location and passed to the view through ViewBag.
            var responseSaveView = await apiWfService.GetSectionPostionAndBudget(CurrentUser.LocationCode);
            var result = responseSaveView.Response;

            ViewBag.Sections = result.SectionNavigation;
            ViewBag.Positions = result.PositionNavigation;
            ViewBag.Budgets = result.BudgetNavigation;
            ViewBag.Gender = CommonHelper.GetGender();


            // Ajax callers get a partial view for a dialog, and direct navigation gets the full
            // page; the same pattern appears in the actions below.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(global::Models.WorkFlow.ApiCasualRequestModel model)
        {
            // Invalid input returns at once with the model error text, and no service call is
            // made.
            if (!ModelState.IsValid) return Json(new { status = false, message = this.GetModelError() });

            var response = new WebApiResponse<ApiCasualRequestModel>();
            string message = string.Empty;

            // A null CasualRequestCode marks a new request to add, and any value sends an edit for
            // that code.
            if (model.CasualRequestCode != null)
            {
                response = await apiWfService.EditCasualRequest(model,model.CasualRequestCode ) ;
            }
            else
            {
                response = await apiWfService.AddCasualRequest(model) ;
            }
            bool success = response.IsSucceded;
            message = response.Message;

            if (success)
            {
                // On success the service message is replaced with the localized text that also
                // reports the email was sent.
                message = ValidationMessageRes.SaveSuccessWithSendingEmail;
            }
            // A failed save returns the service's own message and skips the workflow hub call.
            if (!response.IsSucceded) return Json(new { status = false, message = response.Message });
            StartWorkFlowHub(RequestType.CasualRequest);

            return Json(new { status = success, message = message });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            try
            {
                // Any exception from the service is logged under its own title and answered with
                // the general error text instead of the exception.
                var deleteResponse = await apiWfService.RemoveCasualRequest(id);
                if (deleteResponse.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception e)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Casual Request Error");
            }
            // The hub is started only after a delete the service reports as succeeded.
            if (status) StartWorkFlowHub(RequestType.CasualRequest);

            return Json(new { status = status, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            string message = string.Empty;
            System.DateTime datenow = this.GetClientDateTime(System.DateTime.UtcNow);
            bool status;
           
            try
            {
                ApiCasualRequestModel casualRequestModel = new ApiCasualRequestModel();
                // The cancel payload is built by the model's factory from the request id, the
                // current user and the client date in both calendars, not posted by the client.
                casualRequestModel.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, datenow, DateUtilities.ConvertDateToHijri(datenow));
                var response = await apiWfService.CancelCasualRequest(casualRequestModel);
                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status=true;
                }
                else
                {
                    message = WFCommonRes.CancelRequestFailed;
                    status = false;
                }
                
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Casual Request Error");
            }
            if (status) StartWorkFlowHub(RequestType.CasualRequest);

            return Json(new { status = status, message = message });
        }

        /// <summary>
        /// Lists the signatures recorded against one casual request, with no authorization filter
        /// attribute, unlike the write actions.
        /// </summary>
        public async Task<ActionResult> CasualRequestSignatures(int id)
        {
            var response = await apiWfService.GetCasualRequestsSignatures(id);
            var casualSignatures = response.Response;
            if (Request.IsAjaxRequest())
            {
                return PartialView(casualSignatures);
            }
            else
            {
                return View(casualSignatures);
            }
        }
        public async Task<ActionResult> Details(int id)
        {
            // A missing location code becomes 0 and is cast to byte, and one call returns the
            // request together with its section, position and security user lists.
            var response = await apiWfService.GetCasualRequestAndSectionPositionSecurityUsers(CurrentUser.UserCode, (byte)CurrentUser.LocationCode.GetValueOrDefault(),id);
            // The request is read from the response without a null check on Response.
            var model = response.Response.CasualRequestNavigation;


            ViewBag.Sections = response.Response.SectionNavigation;
            ViewBag.Positions = response.Response.PositionNavigation;
            ViewBag.SecurityUsers = response.Response.SecurityUserNavigation;
            ViewBag.Gender = CommonHelper.GetGender();


            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        #endregion
    }
}
