/*
 * Serves the signing screen for target requests: Index prepares the page, the two _Read actions
 * feed Kendo grids, and the two Save actions show and record a signer's decision. Grid rows come
 * from the workflow API for the current user. Employee target rows are built by merging measure
 * details from the PMS API with the request's own target lines, then scoring each line into an
 * achievement status and payout. The POST Save walks the posted signatures and either writes the
 * edited target lines back (Reset) or saves the signature and then writes the lines back,
 * returning one combined result.
 */
using BLL.Base;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class TargetRequestSignatureController : WorkFlowBaseController
    {
        #region Constructors
        private const RequestType RequestTypeEnum = RequestType.TargetRequest;

        private readonly IApiWorkFlowService _apiWorkFlowService;
        private readonly IApiPMSService _apiPMSService;

        /// <summary>
        /// Integer form of the request type, passed to the workflow API calls and used to build the
        /// integration header data.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.TargetRequest;

        /// <summary>
        /// Backed by TempData and read with Peek, so reading does not mark the entry for removal at
        /// the end of the request; a missing entry reads as false.
        /// </summary>
        private Boolean TargetRequestTrackIsOrdered
        {
            get
            {
                return (Boolean?)TempData.Peek("TargetRequestTrackIsOrdered") ?? false;
            }
            set
            {
                TempData["TargetRequestTrackIsOrdered"] = value;
            }
        }

        public TargetRequestSignatureController(IApiWorkFlowService apiWorkFlowService,
            IApiPMSService apiPMSService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            _apiPMSService = apiPMSService;

            // The header data is set on the injected service's integration manager at
            // construction, so every later call made through it from this controller carries the
            // target request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region Views


        /// <summary>
        /// Loads the request type settings that decide whether a comment is required when refusing
        /// or approving, resets the ordered-track flag, and passes an optional request id to the
        /// view. A null API response returns the failure view before the permission check runs;
        /// otherwise the screen permission chooses between the page and the unauthorized view.
        /// </summary>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            if (requestTypeResponse == null)return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            TargetRequestTrackIsOrdered = false;

            if (requestId.HasValue)
            {
                ViewBag.RequestId = requestId;
            }

            return !CheckAuthorization((int)ScreenCode.TargetRequestSignature) ? View(UnAuthorized) : View();
        }

        /// <summary>
        /// The user code, request type and paging are always set on the server side, replacing
        /// whatever the client posted for them. Kendo's grid request is converted to the API's
        /// paging request, and the paged result is converted back for the grid.
        /// </summary>
        public async Task<ActionResult> TargetRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);

            PagingResult<ApiMasterRequestsSignatureModel> TargetRequestSignaturesList = response.Response;

            // A null list becomes an empty paging result, so the grid receives an empty data set
            // instead of a null.
            if (TargetRequestSignaturesList == null) TargetRequestSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();

            DataSourceResult _publishDataSource = ConvertPagingResultToDataSourceResult(TargetRequestSignaturesList);
            return Json(_publishDataSource, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the master request only to get its target lines, builds the scored rows for the
        /// employee, and lets Kendo apply the grid's sorting, filtering and paging to the in-memory
        /// list.
        /// </summary>
        public async Task<ActionResult> EmployeeTarget_Read([DataSourceRequest] DataSourceRequest request, int employeeCode, int masterRequestCode)
        {
            var responseMasterRequest = await _apiWorkFlowService.GetTargetRequest(masterRequestCode);

            var targetRequest = responseMasterRequest.Response.TargetRequestNavigations;

            var employeeTarget = await GetEmployeeTarget(employeeCode, targetRequest);

            var _publishDataSource = employeeTarget.ToDataSourceResult(request);

            return Json(_publishDataSource, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The PMS details are matched to the request's target lines by
        /// MeasureSettingAssignationCode, and the category code is taken from the first line, so
        /// the list must be non-empty. The codes go to the API as one comma-joined string: lines
        /// with codes 5, 9 and 12 send "5,9,12".
        /// </summary>
        private async Task<List<EmployeeTargetModel>> GetEmployeeTarget(int employeeCode, List<TargetRequestModel> targetRequest)
        {
            // Arabic shows the year first and other languages show the day first; the same format
            // is used for target bounds and achievement dates in the rows built below.
            var _dateTimeFormat = CurrentLanguage == Languages.Arabic ? "yyyy/MM/dd" : "dd/MM/yyyy";

            var MeasureSettingAssignationCodes = targetRequest.Select(x => x.MeasureSettingAssignationCode).ToList();
            var strMeasureSettingAssignationCodes = string.Join(",", MeasureSettingAssignationCodes);

            var measureCategoryCode = targetRequest[0].MeasureCategoryCode;

            //Call api to get main details
            var result = await _apiPMSService.GetEmployeeTarget(employeeCode, measureCategoryCode, strMeasureSettingAssignationCodes);

            var response = result.Response.ToList();

            // Names, descriptions and type names follow the current language. When
            // TargetValueTypeCode is 1 the date bounds are formatted as text, and a missing date
            // formats as DateTime.MinValue; any other code formats the numeric bounds. Target,
            // lower and upper are therefore always strings here and are parsed back by the scoring
            // methods. The achievement, approval, waiver, status and payout fields are copied from
            // the matching target line, and the rows are ordered by Sequence.
            var employeeTargetLst = response.Select(x => new EmployeeTargetModel
            {
                MeasureSettingName = CurrentLanguage == Languages.Arabic ? x.MeasureSettingNameAr : x.MeasureSettingNameEn,
                Description = CurrentLanguage == Languages.Arabic ? x.DescriptionAr : x.DescriptionEn,
                MeasureTypeName = CurrentLanguage == Languages.Arabic ? x.MeasureTypeNameAr : x.MeasureTypeNameEn,
                Sequence = x.Sequence,
                ContributionRate = x.ContributionRate,

                TargetValueTypeCode = x.TargetValueTypeCode,
                HowToMeasureCode = x.HowToMeasureCode,

                TargetValue = x.TargetValueTypeCode == 1 ? x.DateTargetValue.GetValueOrDefault().ToString(_dateTimeFormat) : x.NumericTargetValue.ToString(),
                LowerValue = x.TargetValueTypeCode == 1 ? x.DateLowerValue.GetValueOrDefault().ToString(_dateTimeFormat) : x.NumericLowerValue.ToString(),
                UpperValue = x.TargetValueTypeCode == 1 ? x.DateUpperValue.GetValueOrDefault().ToString(_dateTimeFormat) : x.NumericUpperValue.ToString(),

                MeasureSettingAssignationCode = x.MeasureSettingAssignationCode,
                MeasureSettingCode = x.MeasureSettingCode,

                AchievementDate = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).AchievementDate,

                AchievementDateStr = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).AchievementDate.GetValueOrDefault().ToString(_dateTimeFormat),

                AchievementNumeric = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).AchievementNumeric,
                Comment = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).Comment,
                TargetRequestCode = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).TargetRequestCode,
                IsApproved = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).IsApproved,
                ApprovedComment = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).ApprovedComment,
                IsWaived = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).IsWaived,
                AchievementStatusCode = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).AchievementStatusCode,

                PayOut = (targetRequest.FirstOrDefault(w => w.MeasureSettingAssignationCode == x.MeasureSettingAssignationCode)).PayOut
            }).OrderBy(x => x.Sequence).ToList();

            // The status list holds the name, Arabic name and factor for each status code; it is
            // fetched once and shared by every row.
            var achievementStatusResponse = await _apiWorkFlowService.GetAchievementStatus();

            var achievementStatus = achievementStatusResponse.Response;

            // Rows are changed in place, so the list returned below already carries the statuses,
            // names and payouts.
            employeeTargetLst.ForEach(x => UpdateEmployeeTarget(x, achievementStatus));

            return employeeTargetLst;
        }

        /// <summary>
        /// A row whose target line already carries a status code keeps that code and its stored
        /// PayOut, and only receives the display name. Otherwise the status is computed from
        /// HowToMeasureCode and TargetValueTypeCode, and the payout is the status factor times the
        /// contribution rate, rounded to two decimals: factor 0.75 and rate 20 give 15.00.
        /// </summary>
        private EmployeeTargetModel UpdateEmployeeTarget(EmployeeTargetModel employeeTarget, List<TargetAchievementStatusModel> achievementStatusList)
        {
            TargetAchievementStatusModel badge;

            if (employeeTarget.AchievementStatusCode != null)
            {
                badge = achievementStatusList.FirstOrDefault(x => x.TargetAchievementStatusCode == employeeTarget.AchievementStatusCode);

                employeeTarget.AchievementStatusName = CurrentLanguage == Languages.Arabic ? badge.Arabic_Name : badge.Name;
                return employeeTarget;
            }

            // HowToMeasureCode 1 uses the figure checks, where larger achievements fall in higher
            // bands; code 2 uses the saving checks, which mirror them for descending bounds.
            // TargetValueTypeCode 2 compares numbers and 1 compares dates.
            if (employeeTarget.HowToMeasureCode == 1 && employeeTarget.TargetValueTypeCode == 2)
                CheckFigureNumeric(employeeTarget);
            else if (employeeTarget.HowToMeasureCode == 1 && employeeTarget.TargetValueTypeCode == 1)
                CheckFigureDate(employeeTarget);
            else if (employeeTarget.HowToMeasureCode == 2 && employeeTarget.TargetValueTypeCode == 2)
                CheckSavingNumeric(employeeTarget);
            else if (employeeTarget.HowToMeasureCode == 2 && employeeTarget.TargetValueTypeCode == 1)
                CheckSavingDate(employeeTarget);

            badge = achievementStatusList.FirstOrDefault(x => x.TargetAchievementStatusCode == employeeTarget.AchievementStatusCode);
            employeeTarget.PayOut = Math.Round(badge.Factor * employeeTarget.ContributionRate, 2);

            employeeTarget.AchievementStatusName = CurrentLanguage == Languages.Arabic ? badge.Arabic_Name : badge.Name;

            return employeeTarget;
        }

        /// <summary>
        /// Bands the achievement against bounds parsed back from text: from Lower up to but not
        /// including Target gives 2, from Target up to but not including Upper gives 3, Upper or
        /// above gives 1, and any value failing all three checks gives 4. With Lower 50, Target 80
        /// and Upper 100, an achievement of 85 gives 3 and one of 40 gives 4.
        /// </summary>
        private static void CheckFigureNumeric(EmployeeTargetModel employeeTarget)
        {
            if ((employeeTarget.AchievementNumeric >= Convert.ToInt32(employeeTarget.LowerValue)) && (employeeTarget.AchievementNumeric < Convert.ToInt32(employeeTarget.TargetValue)))
            {
                employeeTarget.AchievementStatusCode = 2;
            }
            else if ((employeeTarget.AchievementNumeric >= Convert.ToInt32(employeeTarget.TargetValue)) && (employeeTarget.AchievementNumeric < Convert.ToInt32(employeeTarget.UpperValue)))
            {
                employeeTarget.AchievementStatusCode = 3;
            }
            else if (employeeTarget.AchievementNumeric >= Convert.ToInt32(employeeTarget.UpperValue))
            {
                employeeTarget.AchievementStatusCode = 1;
            }
            else
            {
                employeeTarget.AchievementStatusCode = 4;
            }
        }

        /// <summary>
        /// Same bands as the numeric figure check, but on dates: on or after Upper gives 1, from
        /// Target up to but not including Upper gives 3, from Lower up to but not including Target
        /// gives 2, anything else gives 4.
        /// </summary>
        private static void CheckFigureDate(EmployeeTargetModel employeeTarget)
        {
            if ((employeeTarget.AchievementDate >= Convert.ToDateTime(employeeTarget.LowerValue)) && (employeeTarget.AchievementDate < Convert.ToDateTime(employeeTarget.TargetValue)))
            {
                employeeTarget.AchievementStatusCode = 2;
            }
            else if ((employeeTarget.AchievementDate >= Convert.ToDateTime(employeeTarget.TargetValue)) && (employeeTarget.AchievementDate < Convert.ToDateTime(employeeTarget.UpperValue)))
            {
                employeeTarget.AchievementStatusCode = 3;
            }
            else if (employeeTarget.AchievementDate >= Convert.ToDateTime(employeeTarget.UpperValue))
            {
                employeeTarget.AchievementStatusCode = 1;
            }
            else
            {
                employeeTarget.AchievementStatusCode = 4;
            }
        }

        /// <summary>
        /// Mirror of the figure bands for bounds that descend (Lower at least Target, Target at
        /// least Upper): at most Lower and above Target gives 2, at most Target and above Upper
        /// gives 3, Upper or below gives 1, anything else gives 4. With Lower 100, Target 80 and
        /// Upper 60, an achievement of 70 gives 3 and one of 110 gives 4.
        /// </summary>
        private static void CheckSavingNumeric(EmployeeTargetModel employeeTarget)
        {
            if (employeeTarget.AchievementNumeric <= Convert.ToInt32(employeeTarget.LowerValue) && employeeTarget.AchievementNumeric > Convert.ToInt32(employeeTarget.TargetValue))
            {
                employeeTarget.AchievementStatusCode = 2;
            }
            else if (employeeTarget.AchievementNumeric <= Convert.ToInt32(employeeTarget.TargetValue) && employeeTarget.AchievementNumeric > Convert.ToInt32(employeeTarget.UpperValue))
            {
                employeeTarget.AchievementStatusCode = 3;
            }
            else if (employeeTarget.AchievementNumeric <= Convert.ToInt32(employeeTarget.UpperValue))
            {
                employeeTarget.AchievementStatusCode = 1;
            }
            else
            {
                employeeTarget.AchievementStatusCode = 4;
            }
        }

        /// <summary>
        /// Date form of the saving bands: on or before Upper gives 1, after Upper up to Target
        /// gives 3, after Target up to Lower gives 2, anything else gives 4.
        /// </summary>
        private static void CheckSavingDate(EmployeeTargetModel employeeTarget)
        {
            if (employeeTarget.AchievementDate <= Convert.ToDateTime(employeeTarget.LowerValue) && employeeTarget.AchievementDate > Convert.ToDateTime(employeeTarget.TargetValue))
            {
                employeeTarget.AchievementStatusCode = 2;
            }
            else if (employeeTarget.AchievementDate <= Convert.ToDateTime(employeeTarget.TargetValue) && employeeTarget.AchievementDate > Convert.ToDateTime(employeeTarget.UpperValue))
            {
                employeeTarget.AchievementStatusCode = 3;
            }
            else if (employeeTarget.AchievementDate <= Convert.ToDateTime(employeeTarget.UpperValue))
            {
                employeeTarget.AchievementStatusCode = 1;
            }
            else
            {
                employeeTarget.AchievementStatusCode = 4;
            }
        }

        /// <summary>
        /// Opens the signing dialog for one signature; both ids arrive encrypted in the URL and are
        /// decrypted to integers. The request's signature list supplies the step number, which is 0
        /// when no signature matches. The view also receives the track's ordering flag, the
        /// requester's employee record with photo, the request itself and the comment-required
        /// flags.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getTargetRequestresponse = await _apiWorkFlowService.GetTargetRequest(model.MasterRequestCode);
            var request = getTargetRequestresponse.Response;

            var signature = (request.WfMasterRequestsSignatures).FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // Employee details come from the local repository rather than the workflow API; a
            // request without an employee code looks up code 0.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());

            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            return PartialView(model);
        }

        /// <summary>
        /// Both lists arrive as JSON and are deserialized by the filters. Each signature runs in
        /// its own try block, so a failing row is logged and the loop continues. anyException and
        /// anySaved together decide the reply: errors with nothing saved return failure, while any
        /// other outcome starts the workflow hub and reports success, using the partial-error
        /// message if any row failed.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        [JsonFilter(Param = "lstEmployeeTarget", JsonDataType = typeof(List<EmployeeTargetModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, List<EmployeeTargetModel> lstEmployeeTarget, bool fromSaveIndex)
        {
            Boolean anyException = false;
            Boolean anySaved = false;

            var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new BLL.WorkFlow.TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);

            // Request type settings are read once per batch; SendEmailNotification decides whether
            // the after-track recipients are checked before a signature is saved.
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // A single signature left without a reply rejects the whole batch before anything is
            // fetched or saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == (int)RequestSignatureReply.None))
                return Json(new Helper.ApiResponse(false, ValidationMessageRes.SelectAnotherOption));

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {

                    var getResponse = await _apiWorkFlowService.GetTargetRequest(model.MasterRequestCode);
                    var request = getResponse.Response;

                    // Reset writes the edited target lines back to the request without saving a
                    // signature. Every target line must have a row in lstEmployeeTarget with the
                    // same TargetRequestCode, because the matched row is read without a null
                    // check.
                    if (model.Approved == (int)RequestSignatureReply.Reset) // as see and reset
                    {
                        request.TargetRequestNavigations.ForEach(x =>
                        {
                            var employeeTarget = lstEmployeeTarget.FirstOrDefault(w => w.TargetRequestCode == x.TargetRequestCode);
                            x.PayOut = employeeTarget.PayOut.GetValueOrDefault();
                            x.AchievementStatusCode = employeeTarget.AchievementStatusCode;
                            x.IsApproved = employeeTarget.IsApproved;
                            x.IsWaived = employeeTarget.IsWaived;
                            x.ApprovedComment = employeeTarget.ApprovedComment;
                        });

                        await _apiWorkFlowService.UpdateTargetRequest(request);
                        anySaved = true;

                        continue;
                    }
                    else if (model.Approved == (int)RequestSignatureReply.None)
                    {
                        continue;
                    }
                    else
                    {
                        #region Check if any user finish?
                        // When notifications are on, the track is ordered and this signature is at
                        // the highest step, every user type listed in
                        // SendEmailAfterTrackToUserTypes (comma-separated integers such as "3,5")
                        // must resolve to an employee for the requester unless the track allows
                        // skipping. A missing one returns an error for the whole batch at once,
                        // even though earlier rows may already have been saved.
                        if (requestTypes.SendEmailNotification)
                        {
                            int maxStepNumber =
                                request.WfMasterRequestsSignatures.Select(x => x.StepNumber).Max();


                            int stepNumber =
                                request.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;

                            var track = trackRepo.GetById(request.TrackCode);
                            if (track.IsOrdered && maxStepNumber == model.StepNumber)
                            {

                                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                                {
                                    EmployeeModel currentEmployee =
                                       empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, CurrentUser.UserCode);


                                    var SendEmailToUserTypes =
                                        track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();

                                    foreach (var userType in SendEmailToUserTypes)
                                    {
                                        EmployeeModel targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode.GetValueOrDefault(), userType);
                                        if (targetEmployee == null && !track.SkippSendEmailAfterTrack)
                                        {
                                            return Json(new Helper.ApiResponse(false, WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist));
                                        }

                                    }

                                }
                                #endregion
                            }
                        }

                        int userId = default(int);
                        bool status = false;

                        // Checked before this signature is saved, so it reflects whether any
                        // signature existed before the current one.
                        var checkHaveAnySignatureDone = await _apiWorkFlowService.CheckHaveAnySignatureDone(model.MasterRequestCode);

                        bool isHaveAnySignatureDone = checkHaveAnySignatureDone.Response;

                        var canUpdate = true;

                        // The signature is stamped with the client's local time derived from UTC,
                        // its Hijri equivalent, the signing user and the request type.
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                        model.SetFactorBeforeSaveSig(clientDateTime, Helper.DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                        var response = await _apiWorkFlowService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        anySaved |= status;

                        if (fromSaveIndex && isHaveAnySignatureDone) // Mean if not first signature, see this person is opened before and saved signature, so this need to move see to next signature
                        {
                            canUpdate = false;
                        }
                        else if (fromSaveIndex && !isHaveAnySignatureDone) // see this person is first signature and this is not open before, so this need to update
                        {
                            // The posted list is replaced by freshly scored rows, so the
                            // write-back below stores computed statuses and payouts instead of
                            // anything the grid sent.
                            var employeeTarget = await GetEmployeeTarget(request.EmployeeCode.GetValueOrDefault(), request.TargetRequestNavigations);
                            lstEmployeeTarget = employeeTarget;
                        }


                        // Target lines are written back only after a successful signature save; a
                        // failed save marks the batch as having errors but does not stop it.
                        if (status && canUpdate)
                        {
                            request.TargetRequestNavigations.ForEach(x =>
                            {
                                var employeeTarget = lstEmployeeTarget.FirstOrDefault(w => w.TargetRequestCode == x.TargetRequestCode);
                                x.PayOut = employeeTarget.PayOut.GetValueOrDefault();
                                x.AchievementStatusCode = employeeTarget.AchievementStatusCode;
                                x.IsApproved = employeeTarget.IsApproved;
                                x.IsWaived = employeeTarget.IsWaived;
                                x.ApprovedComment = employeeTarget.ApprovedComment;
                            });

                            await _apiWorkFlowService.UpdateTargetRequest(request);
                        }

                        if (!status)
                        {
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged with its full text and the loop moves on to the next
                    // signature.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Target Request Signature Error", false);
                }
            }
            if (anyException && !anySaved)
            {
                return Json(new Helper.ApiResponse(false, ValidationMessageRes.SaveFailed));
            }
            else
            {
                // Reached when at least one row saved or no row failed, including a batch whose
                // rows were all Reset.
                StartWorkFlowHub(RequestType.TargetRequest);
            }
            if (anyException)
                return Json(new Helper.ApiResponse(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            else
                return Json(new Helper.ApiResponse(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
        }
        #endregion
    }
}
