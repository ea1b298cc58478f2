/*
 * Runs the signing screens for combined vacation requests, where one request holds several
 * vacation detail rows and moves through a chain of signers. Index and the read actions load the
 * current user's pending requests into TempData, which Kendo grid paging then reuses. The GET Save
 * builds the signing form: leave balances before and after the request, employee data, and the
 * approve and refuse comment rules. The POST Save records each submitted signature in its own
 * transaction, may start a disclaimer request, and collects one CombinedVacationSendMailThread per
 * successful row. After the loop, e-mail, Firebase and audit work runs on background threads,
 * using values captured on the request thread.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using model = Models.WorkFlow;
using resources = Models.WorkFlow.Resources;
using Languages = Models.Base.Languages;
using RequestType = Models.Base.RequestType;
using EmailTemplateCodes = Models.Base.EmailTemplateCodes;
using SubjectAppendItems = Models.Base.SubjectAppendItems;
using SystemMenus = Models.Base.SystemMenus;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Controller for the combined vacation request signing flow. The shared workflow plumbing
    /// comes from WorkFlowBaseController: authorization, signature links, notification sending, hub
    /// start, and the thread data snapshots.
    /// </summary>
    public class CombinedVacationsRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// The request type this controller serves. It is passed to the shared notification
        /// helpers, and the int form below is used for repository lookups by id.
        /// </summary>
        const Models.Base.RequestType RequestTypeEnum = RequestType.CombinedVacationsRequest;
        /// <summary>
        /// Integer form of the request type, used as the key for RequestTypeRepository lookups,
        /// signature links and Firebase payloads.
        /// </summary>
        const int RequestTypeInt = (int)RequestTypeEnum;

        [Audit]
        public ActionResult Index(int? requestId)
        {
            // Checks the generic vacation signature menu permission. An unauthorized user gets the
            // UnAuthorized view, not an HTTP error.
            if (!CheckAuthorization((int)Menus.VacationRequestSignature)) return View(UnAuthorized);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            // The two mandatory-comment flags are handed to the view so it can demand a comment
            // before posting. validateSaveSignature checks the same rules again on the server.
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // RequestId is set only when the caller passed one, so the view can tell a direct link
            // to one request from a plain opening of the list.
            if (requestId != null)
                ViewBag.RequestId = requestId;
            RequestTypeRepository reqRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Looks up which print report the view should use for this request type; the value is
            // passed through as is.
            int requestTypeRepoPrint = reqRepo.GetRequestTypeRepoPrint(RequestTypeInt);
            ViewBag.RequestTypeRepoPrint = requestTypeRepoPrint;

            return View();
        }

        /// <summary>
        /// Grid read action for pending combined requests. Only the first page or an explicit
        /// search queries the database. Other pages reuse the cached list, so paging, sorting and
        /// filtering run in memory over one snapshot.
        /// </summary>
        public ActionResult CombinedVacationsRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {

            // Example: page 1, or any page with isSearch=true, reloads the list; page 3 reached by
            // paging only reads the cached list.
            if (request.Page == 1 || isSearch == true)
            {
                // The search is always limited to the signed-in user, whatever the client sent in
                // SrchUserId.
                searchModel.SrchUserId = CurrentUser.UserCode;

                CombinedVacationsRequestSignatureRepository repo = new CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
                // The result is stored in TempData under a key that is separate from the one used
                // by VacationRequest_ReadBridge, so the two grids do not overwrite each other's
                // cache.
                TempData["CombinedVacationsRequestSignatures"] = repo.GetVacationRequestByUser(searchModel);
            }

            // Peek reads the cached list without marking it for removal, so later page requests
            // still find it. If nothing was cached, the cast yields null.
            List<CombinedVacationsRequestModel> list = TempData.Peek("CombinedVacationsRequestSignatures") as List<CombinedVacationsRequestModel>;

            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the form for one signature. strId is the encrypted signature id and strRequestId
        /// the encrypted request unit number; both are decrypted and parsed, and a value that is
        /// not numeric makes Convert throw.
        /// </summary>
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            if (!CheckAuthorization(3153)) return View(UnAuthorized);

            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));


            CombinedVacationsRequestSignatureRepository repositorySig = new CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
            CombinedVacationsRequestSignatureModel sig = repositorySig.GetById(id);

            CombinedVacationsRequestRepository repository = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            // The request with its detail rows is loaded by unit number. Its details drive the
            // date range and day totals used below.
            CombinedVacationsRequestModel request = repository.GetBylongId(requestId);

            bool isReplacementEmployee = false;
            // A signer counts as the replacement employee only when the request names a
            // replacement and this signature is at step 0. Replacement employees are not shown the
            // requester's balances.
            if (request.ReplacementEmployeeCode.HasValue)
            {
                isReplacementEmployee = sig.StepNumber == 0 ? true : false;
            }
            ViewBag.IsReplacementEmployee = isReplacementEmployee;

            foreach (CombinedVacationsRequestDetailModel requestDetail in request.CombinedVacationsRequestDetails)
            {
                // Gives the view a string copy of each mission place code. A missing code becomes
                // the default value's string.
                requestDetail.MissionPlaceCodeStr = requestDetail.MissionPlaceCode.GetValueOrDefault().ToString();
            }
            // The header day count is the sum over all detail rows, narrowed to a byte. Example:
            // details of 5 and 3 days give 8.
            request.DaysCount = (byte)request.CombinedVacationsRequestDetails.Sum(p => p.DaysCount);
            ViewBag.RequestModel = request;

            VacationDueRepository repositoryDue = new VacationDueRepository(ConnectionString, CurrentLanguage);

            // The balance window runs from the earliest detail start to the latest detail end, in
            // Gregorian and Hijri forms. Min and Max throw on an empty sequence, so the request
            // must have at least one detail.
            DateTime minFromDate = request.CombinedVacationsRequestDetails.Select(p => p.FromDate).Min();
            string minFromDateHijri = DateUtilities.ConvertDateToHijri(minFromDate);
            DateTime maxToDate = request.CombinedVacationsRequestDetails.Select(p => p.ToDate).Max();
            string maxToDateHijri = DateUtilities.ConvertDateToHijri(maxToDate);
            // A configuration value chooses where balances come from: vacation dues or
            // leave-transaction balances. Any other value leaves all four balances at 0.
            int vacationBalanceSource = Convert.ToInt32(CommonHelper.GetConfigParameter("WFVacationBalanceSource").ConfigValue);

            double annual = 0;
            double dayOff = 0;
            double holiday = 0;
            double other = 0;

            // Vacation-due source: one repository call per balance bucket (annual, day off,
            // holiday, other), each over the same request date and window.
            if (!isReplacementEmployee && vacationBalanceSource == (int)VacationBalanceSource.VacationDue)
            {
                annual = repositoryDue.GetEmployeeVacationDueSeperated(request.EmployeeId, request.AddDate, request.AddDateHijri, (int)LookupCodes.Annual, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
                dayOff = repositoryDue.GetEmployeeVacationDueSeperated(request.EmployeeId, request.AddDate, request.AddDateHijri, (int)LookupCodes.DayOff, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
                holiday = repositoryDue.GetEmployeeVacationDueSeperated(request.EmployeeId, request.AddDate, request.AddDateHijri, (int)LookupCodes.Holiday, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
                other = repositoryDue.GetEmployeeVacationDueSeperated(request.EmployeeId, request.AddDate, request.AddDateHijri, (int)LookupCodes.Other, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
            }
            else if (!isReplacementEmployee && vacationBalanceSource == (int)VacationBalanceSource.VacationLeaveTransaction)
            {
                // Leave-transaction source: the employee's balances are loaded once and then
                // evaluated per bucket. The configured end-of-year month sets where the yearly
                // balance period ends.
                List<VacationsBalancesModel> empVacationBalances = repositoryDue.GetEmployeeVacationBalances(request.EmployeeId);
                int monthOfEndYear = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthOfEndYear").ConfigValue);
                annual = repositoryDue.GetEmployeeVacationBalance(empVacationBalances, request.AddDate, request.AddDateHijri, (int)LookupCodes.Annual, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
                dayOff = repositoryDue.GetEmployeeVacationBalance(empVacationBalances, request.AddDate, request.AddDateHijri, (int)LookupCodes.DayOff, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
                holiday = repositoryDue.GetEmployeeVacationBalance(empVacationBalances, request.AddDate, request.AddDateHijri, (int)LookupCodes.Holiday, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
                other = repositoryDue.GetEmployeeVacationBalance(empVacationBalances, request.AddDate, request.AddDateHijri, (int)LookupCodes.Other, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
            }

            // Display rounding for balances. When the config flag is true, values are floored to
            // whole days; otherwise they are rounded to three decimals. Example: 12.3456 shows as
            // 12 or 12.346.
            bool removeDecimalPointVacation = Convert.ToBoolean(CommonHelper.GetConfigParameter("RemoveDecimalPointVacation").ConfigValue);

            if (removeDecimalPointVacation)
            {
                annual = Math.Floor(annual);
                dayOff = Math.Floor(dayOff);
                holiday = Math.Floor(holiday);
                other = Math.Floor(other);
            }
            else
            {
                annual = Math.Round(annual, 3);
                dayOff = Math.Round(dayOff, 3);
                holiday = Math.Round(holiday, 3);
                other = Math.Round(other, 3);
            }

            ViewBag.Annual = annual;
            ViewBag.DayOff = dayOff;
            ViewBag.Holiday = holiday;
            ViewBag.OtherBalance = other;

            // The details are loaded again with GetDetailsById. This second model drives the
            // deduction loop and supplies the salary advance, air ticket and disclaimer flags.
            CombinedVacationsRequestModel details = repository.GetDetailsById(requestId);

            LookupRepository vacTypesRepository = new LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.VacationTypes = vacTypesRepository.GetAllVacationTypes();

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeId);
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            MissionPlaceRepository missionPlaceRepository = new MissionPlaceRepository(ConnectionString, CurrentLanguage);
            ViewBag.MissionPlaces = missionPlaceRepository.GetMissionPlaces();

            // Stays true only if every detail's vacation type maps to one of the four buckets. Any
            // other collect code sets it false so the view can warn about it.
            bool isVacationCollectCodeValid = true;
            // After the loop this holds the last detail's vacation type, or 0 when there are no
            // details. It later chooses which vacation type's air ticket and salary advance flags
            // are shown.
            byte vacationTypeId = 0;
            foreach (CombinedVacationsRequestDetailModel item in details.CombinedVacationsRequestDetails)
            {
                vacationTypeId = item.VacationTypeId;
                // Each detail's days are taken off the bucket its vacation type collects into.
                // Example: annual 21 and a 5-day annual detail leave AnnualAfter at 16. Two annual
                // details of 5 and 3 days leave 13.
                byte vacationCollectCode = vacTypesRepository.GetVacationCollectCode(item.VacationTypeId);
                switch (vacationCollectCode)
                {
                    case (int)LookupCodes.Annual:
                        annual -= item.DaysCount;
                        break;
                    case (int)LookupCodes.DayOff:
                        dayOff -= item.DaysCount;
                        break;
                    case (int)LookupCodes.Holiday:
                        holiday -= item.DaysCount;
                        break;
                    case (int)LookupCodes.Other:
                        other -= item.DaysCount;
                        break;
                    default:
                        isVacationCollectCodeValid = false;
                        break;
                }
            }

            ViewBag.AnnualAfter = annual;
            ViewBag.DayOffAfter = dayOff;
            ViewBag.HolidayAfter = holiday;
            ViewBag.OtherBalanceAfter = other;
            ViewBag.IsVacCollectCodeValid = isVacationCollectCodeValid;

            // When this config flag is on, day-off and holiday days that fall inside an annual
            // detail's date range are added back to the annual remainder, so they are not charged
            // to annual leave. Example: AnnualAfter 16 with 2 such days becomes 18.
            bool discountDayOffAndHolidayFromAnuual = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDiscountDayOffAndHolidayFromAnuual").ConfigValue);
            if (discountDayOffAndHolidayFromAnuual)
            {
                foreach (CombinedVacationsRequestDetailModel item in details.CombinedVacationsRequestDetails)
                {
                    byte vacationCollectCode = vacTypesRepository.GetVacationCollectCode(item.VacationTypeId);
                    if (vacationCollectCode == (int)LookupCodes.Annual)
                    {
                        // ViewBag is dynamic, so += adds to the double stored above. A null count
                        // from the repository adds 0.
                        ViewBag.AnnualAfter += empRepository.GetDayOffandHolidayCount(item.FromDate, item.ToDate, request.EmployeeId).GetValueOrDefault();
                    }
                }
            }

            ViewBag.SalaryAdvanceRequired = details.SalaryAdvanceRequired;
            ViewBag.AirTicketRequired = details.AirTicketRequired;
            ViewBag.IsHaveDisclaimer = details.IsHaveDisclaimer;
            ViewBag.VacationShowAirTicketRequired = false;
            ViewBag.VacationShowSalaryAdvanceRequired = false;
            bool allowMultipleVacationRequest = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFAllowMultipleVacationRequest").ConfigValue);

            // The air ticket and salary advance toggles are shown only when multiple vacation
            // requests are not allowed. In that case they follow the flags of the vacation type
            // chosen above.
            if (!allowMultipleVacationRequest)
            {
                VacationTypeRepository vacTypesRepo = new VacationTypeRepository(ConnectionString, CurrentLanguage);
                VacationTypeModel vacationType = vacTypesRepo.GetById(vacationTypeId);
                if (vacationType.ShowAirTicketRequired)
                {
                    ViewBag.VacationShowAirTicketRequired = true;
                }
                if (vacationType.ShowSalaryAdvanceRequired)
                {
                    ViewBag.VacationShowSalaryAdvanceRequired = true;
                }
            }

            //signatures configuration
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString,
                                                                         CurrentLanguage);
            // The comment rules are read again for this view, as Index does, so the signing dialog
            // applies the same mandatory-comment flags.
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // The posted model starts with the signature id, unit number, replacement name, step
            // and disclaimer-track flag. The signer then fills in the decision and comment before
            // posting back.
            return View(new CombinedVacationsRequestSignatureModel
            {
                VacationRequestSignatureId = id,
                UnitNumber = request.UnitNumber,
                RepacementName = request.RepacementName,
                StepNumber = sig.StepNumber,
                AddTrackDisclaimer = sig.AddTrackDisclaimer
            });
        }

        /// <summary>
        /// Handles the disclaimer side of a signature. Before department approval it only records
        /// the employee's disclaimer track on the signature. Once the department has approved, it
        /// makes sure a track code exists and creates the disclaimer request signatures. status and
        /// message are written only on that last step, and the mailing list and user ids it
        /// collects are passed back by reference for notifications.
        /// </summary>
        private void SaveDisclaimerRequest(CombinedVacationsRequestSignatureModel requestSignatureModel, CombinedVacationsRequestSignatureRepository repository, ref bool status, ref string message, ref List<EmployeeModel> disclaimerMailingList, CombinedVacationsRequestModel vacationRequest, ref List<int> userIdz)
        {
            // First branch: the request has no disclaimer yet, the signer ticked "add track", and
            // the department has not approved. Only the track link is stored, and no disclaimer
            // request is created yet.
            if (!vacationRequest.IsHaveDisclaimer
                && requestSignatureModel.AddTrackDisclaimer
                && vacationRequest.DepartmentApproval != (byte)DepartmentApprovals.Approved)
            {

                EmployeeTrackRepository employeeTrackRepository =
                    new EmployeeTrackRepository(ConnectionString, CurrentLanguage);

                EmployeeTrackModel employeeTrack = employeeTrackRepository.GetEmployeeTrack(vacationRequest.EmployeeId, (int)Menus.DisclaimerRequest, false);

                int trackId = employeeTrack.TrackId.GetValueOrDefault();
                // A track id of 0 means the employee has no disclaimer track, so nothing is
                // updated.
                if (trackId > 0)
                    repository.UpdateDecimilarTrack(requestSignatureModel, trackId);
            }
            else if ((vacationRequest.IsHaveDisclaimer
                          || requestSignatureModel.AddTrackDisclaimer)
                && vacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved)
            {
                // The track is looked up only when the request has none. After this lookup the
                // code holds a value even when it is 0.
                if (vacationRequest.DisclaimerTrackCode == null)
                {

                    EmployeeTrackRepository employeeTrackRepository =
                        new EmployeeTrackRepository(ConnectionString, CurrentLanguage);

                    EmployeeTrackModel employeeTrack = employeeTrackRepository.GetEmployeeTrack(vacationRequest.EmployeeId, (int)Menus.DisclaimerRequest, false);

                    vacationRequest.DisclaimerTrackCode = employeeTrack.TrackId.GetValueOrDefault();

                    if (vacationRequest.DisclaimerTrackCode > 0)
                        repository.UpdateDecimilarTrack(requestSignatureModel,
                                                        vacationRequest.DisclaimerTrackCode.GetValueOrDefault());
                }

                // if its Department Approved and have track no matter what Addtrack is , we add the request
                if (!requestSignatureModel.AddTrackDisclaimer)
                    requestSignatureModel.AddTrackDisclaimer = vacationRequest.IsHaveDisclaimer;

                // The disclaimer signatures are created only when a track code is present. The
                // result replaces the caller's status, so a failure here fails the whole row.
                if (vacationRequest.DisclaimerTrackCode != null)
                    status = repository.SaveDisclaimerRequestSignatures(vacationRequest, true, ref message,
                                                                        ref disclaimerMailingList, ref userIdz);
            }
        }
        /// <summary>
        /// Renders the request as a PDF attachment from a Crystal report. When dataThread is
        /// supplied, its connection string, language and application path are used, so the method
        /// can run on a background thread. Without it, the controller's own values are used.
        /// </summary>
        private Attachment GetVacationRequestAttachment(CombinedVacationsRequestModel vacationRequest, DataTable logo, SendEmailDataThread dataThread = null)
        {
            string connectionString = string.Empty;
            Languages currentLanguage = Languages.LTR;
            string applicationPath = string.Empty;
            if (dataThread != null)
            {
                connectionString = dataThread.ConnectionString;
                currentLanguage = dataThread.CurrentLanguage;
                applicationPath = dataThread.ApplicationPath;
            }
            else
            {
                connectionString = ConnectionString;
                currentLanguage = CurrentLanguage;
                applicationPath = CommonHelper.ApplicationPath;
            }

            // Employee data is loaded first because its organisational codes supply the query
            // parameters below.
            EmployeeRepository empRepository = new EmployeeRepository(connectionString, currentLanguage);

            EmployeeModel employee = empRepository.GetEmployeeInfo(vacationRequest.EmployeeId);

            // Ten queries are sent in one batch. adapter.Fill puts their results into Tables[0] to
            // Tables[9] in this exact order, so the statements and the renaming below must stay in
            // step.
            StringBuilder cmdText = new StringBuilder();
            cmdText.Append("select * from dbo.Employees  where EmployeeCode = @EmployeeCode  ;");
            cmdText.Append("select * from dbo.Departments  where DepartmentCode = @DepartmentCode;");
            cmdText.Append("select * from dbo.Divisions where DivisionCode = @DivisionCode;");
            cmdText.Append("select * from dbo.Location where LocationCode = @LocationCode;");
            cmdText.Append("select * from dbo.Banks where BankCode = @BankCode;");
            cmdText.Append("select * from dbo.Positions where PositionCode = @PositionCode;");
            cmdText.Append("select * from dbo.Sections where SectionCode = @SectionCode;");
            cmdText.Append("select * from dbo.WF_VacationRequest where EmployeeId = @EmployeeCode and UnitNumber=@UnitNumber;");
            cmdText.Append("select * from dbo.VacationType inner join WF_VacationRequest on WF_VacationRequest.VacationTypeId=VacationType.VacationCode where WF_VacationRequest.UnitNumber = @UnitNumber and VacationTypeId=@VacationTypeId;");
            cmdText.Append("select * from dbo.LeaveTransaction  where EmployeeCode = @EmployeeCode and VacationCode=@VacationTypeId;");

            using (DataSet dataSet = new DataSet())
            {
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmdText.ToString(), connectionString))
                {
                    // Every parameter falls back to DBNull when the model value is null, so a
                    // missing code matches no rows in place of failing the batch.
                    adapter.SelectCommand.Parameters.AddWithValue("@EmployeeCode", (object)employee.EmployeeCode ?? DBNull.Value);
                    adapter.SelectCommand.Parameters.AddWithValue("@DepartmentCode", (object)employee.DepartmentCode ?? DBNull.Value);
                    adapter.SelectCommand.Parameters.AddWithValue("@DivisionCode", (object)employee.DivisionCode ?? DBNull.Value);
                    adapter.SelectCommand.Parameters.AddWithValue("@LocationCode", (object)employee.LocationCode ?? DBNull.Value);
                    adapter.SelectCommand.Parameters.AddWithValue("@BankCode", (object)employee.BankCode ?? DBNull.Value);
                    adapter.SelectCommand.Parameters.AddWithValue("@PositionCode", (object)employee.PositionCode ?? DBNull.Value);
                    adapter.SelectCommand.Parameters.AddWithValue("@SectionCode", (object)employee.SectionCode ?? DBNull.Value);
                    adapter.SelectCommand.Parameters.AddWithValue("@UnitNumber", (object)vacationRequest.UnitNumber ?? DBNull.Value);
                    adapter.SelectCommand.Parameters.AddWithValue("@VacationTypeId", (object)vacationRequest.VacationTypeId ?? DBNull.Value);
                    adapter.Fill(dataSet);

                    // The tables are renamed to the names the report's data source expects. Fill
                    // would otherwise call them Table, Table1 and so on.
                    dataSet.Tables[0].TableName = "Employees";
                    dataSet.Tables[1].TableName = "Departments";
                    dataSet.Tables[2].TableName = "Divisions";
                    dataSet.Tables[3].TableName = "Location";
                    dataSet.Tables[4].TableName = "Banks";
                    dataSet.Tables[5].TableName = "Positions";
                    dataSet.Tables[6].TableName = "Sections";
                    dataSet.Tables[7].TableName = "WF_VacationRequest";
                    dataSet.Tables[8].TableName = "VacationType";
                    dataSet.Tables[9].TableName = "LeaveTransaction";
                    // The logo table is copied because a DataTable can belong to only one DataSet.
                    // The caller reuses the same logo for every request it mails.
                    dataSet.Tables.Add(logo.Copy());

                    using (CrystalDecisions.CrystalReports.Engine.ReportDocument reportDocument = new CrystalDecisions.CrystalReports.Engine.ReportDocument())
                    {
                        string path = Path.Combine(applicationPath, "Areas\\WorkFlow\\Reports\\RPT\\550.RPT");
                        reportDocument.Load(path);
                        reportDocument.SetDataSource(dataSet);
                        Stream stream = reportDocument.ExportToStream(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat);
                        // The exported stream is rewound so the attachment reads the PDF from its
                        // first byte. The stream is not disposed here; the returned Attachment
                        // takes it over.
                        stream.Seek(0, SeekOrigin.Begin);
                        reportDocument.Close();
                        reportDocument.Dispose();
                        // Every attachment has the same file name, whatever request it shows.
                        string fileName = "VacationRequest.pdf";

                        Attachment attachment = new Attachment(stream, fileName, "application/pdf");

                        return attachment;
                    }
                }
            }
        }

        #region Bridge
        // --------------Bridge--------------

        public ActionResult IndexBridge()
        {
            // The bridge screen uses the same vacation signature permission as Index.
            if (!CheckAuthorization((int)Menus.VacationRequestSignature))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        /// <summary>
        /// Checks a posted signature before it is saved. It returns false and sets errorMessage on
        /// the first rule broken: a refusal or approval without a comment when the request type
        /// demands one, an inverse (Discount) decision without a comment, a Pending decision, a
        /// signature that is no longer or not yet the signer's turn, or a signature assigned to
        /// another user.
        /// </summary>
        bool validateSaveSignature(CombinedVacationsRequestSignatureModel dto, ref string errorMessage)
        {
            if (dto.Approved == (byte)RecordSignatures.NotApprove && String.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool _result = requestTypeRepository.CheckSignatureRefusedComentMandatory(RequestTypeInt);

                if (_result == true)
                {
                    errorMessage = resources.WFCommonRes.MsgSignatureRefusedComentMandatory;
                    return false;
                }
            }
            // This if starts a new chain. The Discount and Pending checks below are reached only
            // when the row is not an approval with an empty comment.
            if (dto.Approved == (byte)RecordSignatures.Approve && String.IsNullOrEmpty(dto.SignatureComment))
            {
                RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                bool _result = requestTypeRepository.CheckSignatureApprovedComentMandatory(RequestTypeInt);

                if (_result == true)
                {
                    errorMessage = resources.WFCommonRes.MsgSignatureApprovedComentMandatory;
                    return false;
                }

            }
            else if (dto.Approved == (byte)RecordSignatures.Discount && String.IsNullOrEmpty(dto.SignatureComment))
            {
                errorMessage = resources.WFCommonRes.SignatureCommentInverseRequired;
                return false;
            }
            else if (dto.Approved == (byte)RecordSignatures.Pending)
            {
                errorMessage = resources.WFCommonRes.ApprovedActionCantBePending;
                return false;
            }


            CombinedVacationsRequestSignatureRepository repo = new CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);

            CombinedVacationsRequestSignatureModel signature = repo.GetById(dto.VacationRequestSignatureId);

            // Turn Yes means this signature was already acted on; Turn No means an earlier step is
            // still open. A null Turn passes on to the user check.
            if (signature.Turn != null && signature.Turn == (int)Lookups.Yes)
            {
                errorMessage = resources.WFCommonRes.SignatureActionTaken;
                return false;
            }
            else if (signature.Turn != null && signature.Turn == (int)Lookups.No)
            {
                errorMessage = resources.WFCommonRes.SignatureNotPendingYourTurn;
                return false;
            }
            // The stored signature must belong to the signed-in user. This stops one user from
            // signing a row assigned to someone else, even with a valid id.
            if (signature.UserId != CurrentUser.UserCode)
            {
                errorMessage = resources.WFCommonRes.SignatureNotPendingInThisUser;
                return false;
            }

            return true;

        }

        /// <summary>
        /// Saves a batch of signatures posted as JSON. Each row is validated and saved in its own
        /// transaction, so one failed row does not undo the others. Notifications, audit logging
        /// and approval updates run after the loop for the whole batch, unless there was one row
        /// and it failed.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<CombinedVacationsRequestSignatureModel>))]
        public ActionResult Save(List<CombinedVacationsRequestSignatureModel> lstRequestSignatureModel, bool fromSaveIndex, bool isFromBridge)
        {
            // Calls from the bridge screen skip the permission check here; all other calls need
            // the numeric permission code.
            if (!isFromBridge && !CheckAuthorization(3154)) return View(UnAuthorized);

            bool anyRowFailed = false;
            string message = string.Empty;
            List<model::CombinedVacationsRequestSignatureModel> oldSignatures = new List<model::CombinedVacationsRequestSignatureModel>();
            List<CombinedVacationSendMailThread> combinedVacationSendMailLst = new List<CombinedVacationSendMailThread>();

            CombinedVacationsRequestSignatureRepository signRepo = new CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
            CombinedVacationsRequestRepository requestRepo = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            TrackRepository trRepository = new TrackRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository emRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);

            // Unit numbers identify the requests for audit snapshots and logging, and they may
            // repeat when several rows share a request.
            List<double> unitNumberList = lstRequestSignatureModel.Select(x => x.UnitNumber).ToList();

            // A Pending decision anywhere rejects the whole batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == (byte)RecordSignatures.Pending))
                return Json(new { Success = false, Message = global::Models.Base.Resources.ValidationMessageRes.SelectAnotherOption });

            // Signatures are read before any change so LogDataLstSave can pair each one with its
            // saved state.
            if (AppSettings.AuditingDataEnabled)
                oldSignatures.AddRange(signRepo.GetAllByListUnitNumber(unitNumberList));

            List<int> userIdz = new List<int>();
            List<EmployeeModel> disclaimerMailingList = new List<EmployeeModel>();
            model::CombinedVacationsRequestModel vacationRequest = null;
            List<int> nextUserIdz = new List<int>();
            // The request type settings are read once. They decide e-mail, mobile and
            // mandatory-comment behaviour for every row.
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            foreach (model::CombinedVacationsRequestSignatureModel requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    // The disclaimer mailing list and user ids are reset per row, so each row's
                    // notification item holds only its own recipients.
                    disclaimerMailingList = new List<EmployeeModel>();
                    userIdz = new List<int>();
                    bool passedSaveValidation = false;

                    // message is shared across rows, so after the loop it holds the text of the
                    // last row that set it.
                    passedSaveValidation = validateSaveSignature(requestSignatureModel, ref message);
                    if (passedSaveValidation)
                    {
                        // The signature is stamped with the client's local time, its HH:mm:ss text
                        // and the Hijri date. Turn becomes Yes to mark the step as done, and the
                        // signer is always the current user.
                        DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        requestSignatureModel.SignatureDate = clientDateTime;
                        requestSignatureModel.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                        requestSignatureModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                        requestSignatureModel.Turn = (int)Lookups.Yes;
                        requestSignatureModel.UserId = CurrentUser.UserCode;

                        // Approvals and other non-refusals of requests posted by the employee are
                        // checked for overlap with existing leave transactions. Refusals skip this
                        // check.
                        if (requestSignatureModel.Approved != (byte)model::RecordSignatures.NotApprove)
                        {
                            model::CombinedVacationsRequestModel request = requestRepo.GetBylongId((long)requestSignatureModel.UnitNumber);

                            if (request.MainType == (int)VacationPostingSources.ByEmployee)
                            {
                                // The repository returns true when an overlap exists, so the
                                // result is inverted. An overlap fails the row with a specific
                                // message; no overlap lets it go on.
                                passedSaveValidation = requestRepo.CheckDuplicateLeaveTransactionForListDetailsVacation(request.CombinedVacationsRequestDetails, request.EmployeeId);

                                if (passedSaveValidation)
                                {
                                    passedSaveValidation = false;
                                    anyRowFailed = true;
                                    message = resources.CombinedVacationsRequestRes.MsgEmployeeHaveOverlappedLeaveTransaction;
                                }
                                else
                                {
                                    passedSaveValidation = true;
                                }
                            }
                        }
                    }

                    if (passedSaveValidation)
                    {
                        List<int> userIdzAfterTrack = new List<int>();
                        long signatureId = 0;
                        // The portal users list is read before the transaction opens. It is used
                        // only to build the next signer's link.
                        BLL.Common.SecurityUserRepository securityRepo = new BLL.Common.SecurityUserRepository(ConnectionString, Languages.RTL);
                        List<Models.Common.SecurityUserModel> portalUsersNamesList = securityRepo.GetClientUser(CommonHelper.AppConnectionString);
                        // The signature save, the disclaimer work and the after-track checks share
                        // one ambient transaction. Only trans.Complete commits it, so any path
                        // that leaves passedSaveValidation false rolls back this row's changes
                        // when the scope is disposed.
                        using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required))
                        {
                            // SaveSignature returns the user ids of the next signers and gives
                            // back the new signature id through out. OperationResult then shows
                            // whether the save took effect.
                            nextUserIdz = signRepo.SaveSignature(requestSignatureModel, out signatureId);

                            vacationRequest = signRepo.GetVacationRequestById(requestSignatureModel.VacationRequestId);

                            if (signRepo.OperationResult > 0)
                            {
                                passedSaveValidation = true;
                                // From the index screen, disclaimer signatures are created
                                // straight away, but only for an approved request posted by the
                                // employee that already carries a disclaimer. Other callers go
                                // through SaveDisclaimerRequest, which also honours the signer's
                                // add-track choice.
                                if (fromSaveIndex)
                                {
                                    if (vacationRequest.IsHaveDisclaimer
                                        && vacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved
                                        && vacationRequest.MainType == (int)VacationPostingSources.ByEmployee
                                        )
                                    {
                                        passedSaveValidation = signRepo.SaveDisclaimerRequestSignatures(vacationRequest, true, ref message, ref disclaimerMailingList, ref userIdz);
                                    }
                                }
                                else
                                {
                                    SaveDisclaimerRequest(requestSignatureModel, signRepo, ref passedSaveValidation, ref message, ref disclaimerMailingList, vacationRequest, ref userIdz);
                                }
                                // After department approval with e-mail enabled, every user type
                                // configured to receive mail after the track must map to an
                                // employee. Otherwise the row fails, unless the track allows
                                // skipping this mail.
                                if (vacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved && requestType.SendEmailNotification)
                                {
                                    model::TrackModel trackInfo = trRepository.GetById(vacationRequest.TrackCode);
                                    EmployeeModel currentEmployeeInfo = emRepository.GetEmployeeByUserType((int)Employees.Employee, (int)EmployeeTypes.HREmployee, CurrentUser.UserCode, "", "");
                                    if (!string.IsNullOrEmpty(trackInfo.SendEmailAfterTrackToUserTypes))
                                    {
                                        // The setting is a comma list of user type codes. Example:
                                        // "3,5" gives [3,5]. An empty or non-numeric entry makes
                                        // int.Parse throw, and the catch below turns that into a
                                        // failed row.
                                        userIdzAfterTrack = trackInfo.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                        foreach (int userType in userIdzAfterTrack)
                                        {
                                            EmployeeModel userTypeHRInfo = emRepository.GetEmployeeByUserType(vacationRequest.EmployeeId, userType, null, "", "");
                                            if (userTypeHRInfo == null && !trackInfo.SkippSendEmailAfterTrack)
                                            {
                                                message = resources.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                                                passedSaveValidation = false;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                passedSaveValidation = false;
                            }
                            if (passedSaveValidation)
                            {
                                // Everything the background senders need is gathered now, inside
                                // the request: the refreshed request, the signature, the first
                                // next signer, step number, recipient lists and the three
                                // signature links. The background threads cannot use the request
                                // context.
                                CombinedVacationSendMailThread combSignatures = new CombinedVacationSendMailThread();
                                combSignatures.VacationRequest = requestRepo.GetDetailByUnitNumber((long)requestSignatureModel.UnitNumber);
                                combSignatures.RequestSignatureModel = requestSignatureModel;
                                combSignatures.NextUserId = nextUserIdz.FirstOrDefault();
                                combSignatures.NextSignId = signatureId;
                                combSignatures.StepNumber = signRepo.GetSignatureStepNumber(signatureId);
                                combSignatures.UserIdZAfterTrack = userIdzAfterTrack;
                                combSignatures.DisclaimerMailingList = disclaimerMailingList;
                                combSignatures.UserIdzForDisclaimer = userIdz;
                                // Only the first of the next signers gets a personal link and a
                                // mail.
                                combSignatures.NextUserSignatureLink = GetSignatureLink(RequestTypeInt, vacationRequest.UnitNumber, nextUserIdz.FirstOrDefault(), portalUsersNamesList);
                                combSignatures.SignatureLink = GetSignatureLink(RequestTypeInt, vacationRequest.UnitNumber);
                                combSignatures.DisclaimerSignatureLink = GetSignatureLink((int)RequestType.DisclaimerRequest, vacationRequest.UnitNumber);
                                combinedVacationSendMailLst.Add(combSignatures);

                                trans.Complete();
                            }
                        }



                    }
                    // A row is marked failed when validation, the overlap check, the save, the
                    // disclaimer step or the after-track check did not pass.
                    if (!passedSaveValidation) anyRowFailed = true;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and counted as failed rows, so the loop goes on with
                    // the remaining signatures.
                    anyRowFailed = true;
                    string logType = isFromBridge ? "Save Bridge Vaction Signature Error" : "Save Vacation Request Signature Error";
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, logType);
                }

            }
            // A single failed row gets a failure reply with its message, or a generic one. In a
            // batch, partial failure still sends notifications for the rows that succeeded.
            if (anyRowFailed && lstRequestSignatureModel.Count == 1)
            {
                return Json(new { Success = false, Message = String.IsNullOrEmpty(message) ? global::Models.Base.Resources.ValidationMessageRes.SaveFailed : message });
            }
            else
            {
                // Mobile pushes go out only for request types marked as mobile, and e-mail only
                // when the request type has e-mail notification switched on. The workflow hub is
                // told about the change either way.
                if (requestType.IsMobile)
                    SendFirebaseNotification(combinedVacationSendMailLst);
                StartWorkFlowHub((Models.Base.RequestType)RequestTypeInt);
                if (AppSettings.AuditingDataEnabled)
                    LogDataLstSave(oldSignatures, unitNumberList);


                if (requestType.SendEmailNotification)
                    SendMailInThread(combinedVacationSendMailLst, nextUserIdz, requestType);

                // Every submitted row, including one that failed, is passed to
                // UdatetApprovalRequest after the notifications are queued.
                foreach (model::CombinedVacationsRequestSignatureModel mob in lstRequestSignatureModel)
                {
                    signRepo.UdatetApprovalRequest(mob);
                }

                if (anyRowFailed)
                {
                    return Json(new { Success = true, Message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                else
                    return Json(new { Success = true, Message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
            }
        }

        /// <summary>
        /// Bridge grid read action. It lists single vacation requests pending department decision
        /// for the current user and shows each request's current balance. It caches in TempData the
        /// same way as CombinedVacationsRequest_Read, under its own key.
        /// </summary>
        public ActionResult VacationRequest_ReadBridge([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            if (request.Page == 1 || isSearch == true)
            {
                searchModel.SrchUserId = CurrentUser.UserCode;
                // A missing main type filter becomes the default value, and DeptPending limits the
                // list to requests still waiting for the department.
                searchModel.SrchMainType = searchModel.SrchMainType.GetValueOrDefault();
                searchModel.DeptPending = true;

                VacationRequestSignatureRepository repo = new VacationRequestSignatureRepository(ConnectionString, CurrentLanguage);
                List<VacationRequestModel> vacationRequestList = repo.GetVacationRequestByUser(searchModel);

                VacationDueRepository vacationDueRepository = new VacationDueRepository(ConnectionString, CurrentLanguage);

                foreach (VacationRequestModel request_Iteam in vacationRequestList)
                {
                    // Each row's balance is taken from vacation dues as of its request date and
                    // vacation start date. This makes one repository call per request.
                    double employeeBalance = vacationDueRepository.GetEmployeeBalanceByVacationDue(request_Iteam.EmployeeId, request_Iteam.AddDate, request_Iteam.AddDateHijri, request_Iteam.FromDate, request_Iteam.FromDateHijri);
                    request_Iteam.CurrentBalance = employeeBalance;
                }
                TempData["VacationRequestSignatures"] = vacationRequestList;
            }

            List<VacationRequestModel> list = TempData.Peek("VacationRequestSignatures") as List<VacationRequestModel>;

            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #region Helpers
        /// <summary>
        /// Builds the disclaimer notification mail from the template for the given code and the
        /// employee's level. lstMailAddresses must hold at least one employee, since a single
        /// recipient is greeted by name from index 0; the caller sends only when the list is not
        /// empty.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(string signatureLink, model::CombinedVacationsRequestModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int currEmployeeCode)
        {
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeId);
            EmployeeModel signatoryEmployee = empRepository.GetEmployeeName(currEmployeeCode);

            EmailTemplateModel mailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());

            string recieverUserNameAr;
            string recieverUserNameEn;
            // With several recipients, the greeting becomes a collective Arabic and English word
            // in place of one person's name.
            if (lstMailAddresses.Count > 1)
            {
                recieverUserNameAr = "جميعاً";
                recieverUserNameEn = "All";
            }
            else
            {
                recieverUserNameAr = lstMailAddresses[0].Arabic_Name;
                recieverUserNameEn = lstMailAddresses[0].English_Name;
            }

            model::DisclaimerRequestFields fields = new model::DisclaimerRequestFields();
            fields.EmployeeName = employee.English_Name;
            fields.EmployeeNameAr = employee.Arabic_Name;
            fields.DepartmentName = employee.DepartmentName;
            fields.DepartmentNameAr = employee.DepartmentNameAr;
            fields.SectionName = employee.SectionName;
            fields.SectionNameAr = employee.SectionNameAr;
            fields.DisclaimerDate = model.DisclaimerSignatureDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.RequestDate = model.AddDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.PositionName = employee.PositionName;
            fields.PositionNameAr = employee.PositionNameAr;
            fields.EmployeeCode = employee.EmployeeCode.ToString();
            fields.SignatoryName = signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee.Arabic_Name;
            fields.ReceiverUserNameAr = recieverUserNameAr;
            fields.ReceiverUserNameEn = recieverUserNameEn;
            fields.SignatureLink = signatureLink;
            // The body is a Razor template filled from the fields object, so placeholder names in
            // stored templates must match DisclaimerRequestFields properties.
            mailTemplate.Body = mailTemplate.Body.RazorParse(fields);

            // An optional subject suffix. Only the two employee-name codes are handled; any other
            // code adds just a trailing space.
            if (mailTemplate.SubjectAppendCode != null)
            {
                string subjectAppendItem = string.Empty;
                switch (mailTemplate.SubjectAppendCode.Value)
                {
                    case (int)SubjectAppendItems.EmployeeNameAr:
                        subjectAppendItem = employee.Arabic_Name;
                        break;
                    case (int)SubjectAppendItems.EmployeeNameEn:
                        subjectAppendItem = employee.English_Name;
                        break;
                }
                mailTemplate.Subject = mailTemplate.Subject + " " + subjectAppendItem;
            }

            return mailTemplate;
        }

        /// <summary>
        /// Sends all e-mail, WhatsApp and workflow notifications for the saved rows on a background
        /// thread. The data snapshot and company logo are taken on the request thread first,
        /// because the thread cannot reach the request context. Errors are logged through the
        /// thread-safe logger, and the first exception ends the remaining mails.
        /// </summary>
        private void SendMailInThread(List<CombinedVacationSendMailThread> combinedVacationSendMailLst, List<int> userIdList, Models.WorkFlow.RequestTypeModel requestTypes)
        {
            SendEmailDataThread dataThread = GetSendEmailDataThread();
            DataTable logo = GetLogo(dataThread.LocationCode);

            Thread thread = new Thread(new ParameterizedThreadStart((t) =>
            {
                try
                {
                    EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    // The signer's employee record is read once and used as the signatory in every
                    // template.
                    EmployeeModel currentEmployeeModel = empRepository.GetEmployeeByUserType((int)Employees.Employee, (int)EmployeeTypes.HREmployee, dataThread.UserCode, "", "");
                    TrackRepository trackRepository = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    LookupRepository vacTypesRepository = new LookupRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    List<int> userIdzAfterTrack = new List<int>();
                    foreach (CombinedVacationSendMailThread combinedVacationSendMail in combinedVacationSendMailLst)
                    {
                        CombinedVacationsRequestModel vacationRequest = combinedVacationSendMail.VacationRequest;
                        CombinedVacationsRequestSignatureModel requestSignatureModel = combinedVacationSendMail.RequestSignatureModel;
                        string signatureLink = combinedVacationSendMail.SignatureLink;
                        string disclaimerSignatureLink = combinedVacationSendMail.DisclaimerSignatureLink;

                        // empModel is the employee who created the request; it is the target of
                        // the refusal and approval copies below.
                        EmployeeModel empModel = empRepository.GetEmployeeByUserType((int)Employees.Employee, (int)EmployeeTypes.HREmployee, vacationRequest.AddBy, "", "");

                        // After-track mails are sent only once the department has approved or
                        // refused.
                        if (vacationRequest.DepartmentApproval != (byte)DepartmentApprovals.NotYet)
                        {
                            TrackModel trackInfo = trackRepository.GetById(vacationRequest.TrackCode);
                            if (!string.IsNullOrEmpty(trackInfo.SendEmailAfterTrackToUserTypes))
                            {
                                // Send mail To Next User Type
                                EmailTemplateModel template = new
                                    EmailTemplateModel();
                                userIdzAfterTrack = trackInfo.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (int userType in userIdzAfterTrack)
                                {
                                    EmployeeModel userTypeHRInfo = empRepository.GetEmployeeByUserType(vacationRequest.EmployeeId, userType, null, "", "");
                                    if (userTypeHRInfo != null)
                                    {
                                        // Each configured user type gets the track's approval
                                        // template when the department approved, and the refusal
                                        // template otherwise. Users of types with no matching
                                        // employee are skipped here.
                                        int? emailTemplateCode = vacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved ? trackInfo.EmailUserTypeAfterTrackTemplateCode : trackInfo.EmailUserTypeRefusedAfterTrackTemplateCode;
                                        template = MailBody(signatureLink, vacationRequest, vacationRequest.DepartmentApproval, currentEmployeeModel, userTypeHRInfo, empRepository, emailTemplateRepo, emailTemplateCode);

                                        SendSignatureNotification(requestTypes.SendEmailNotification,
                                                                  dataThread.HasWhatsAppService && requestTypes.AsyncWhatsAppMessage,
                                                                  RequestTypeEnum, vacationRequest.TrackCode, new List<EmployeeModel> { userTypeHRInfo }, null, null, template, vacationRequest.VacationRequestId.GetValueOrDefault(), dataThread);
                                    }
                                }
                                // The workflow notification uses the template built last, or an
                                // empty template when no user type matched. It is sent whenever
                                // the list of types is not empty.
                                if (userIdzAfterTrack.Count() > 0)
                                    SendWorkFlowNotificationToUser(DateTime.Now, (int)vacationRequest.UnitNumber, template, userIdzAfterTrack, dataThread);
                            }
                            // The track's fixed address is mailed only on approval, through a
                            // stand-alone EmployeeModel that has nothing but the e-mail set.
                            if (!string.IsNullOrEmpty(trackInfo.SendEmailAfterTrack) && vacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved)
                            {
                                EmployeeModel userTypeHRInfo = new EmployeeModel();
                                EmailTemplateModel template = MailBody(signatureLink, vacationRequest, requestSignatureModel.Approved, currentEmployeeModel, null, empRepository, emailTemplateRepo);

                                userTypeHRInfo.EMail = trackInfo.SendEmailAfterTrack;

                                SendSignatureNotification(requestTypes.SendEmailNotification,
                                                          dataThread.HasWhatsAppService && requestTypes.AsyncWhatsAppMessage,
                                                          RequestTypeEnum, vacationRequest.TrackCode, new List<EmployeeModel> { userTypeHRInfo }, null, null, template, vacationRequest.VacationRequestId.GetValueOrDefault(), dataThread);
                            }
                        }

                        EmployeeModel empMiniInfo = empRepository.GetEmpMiniInfo(vacationRequest.EmployeeId);

                        // The employee on the request is always told about this signature, with
                        // the template chosen by the signer's decision.
                        EmailTemplateModel _template = MailBody(signatureLink, vacationRequest, requestSignatureModel.Approved, currentEmployeeModel, empMiniInfo, empRepository, emailTemplateRepo);

                        // this is for send mail to Employee request
                        SendSignatureNotification(requestTypes.SendEmailNotification,
                                                  dataThread.HasWhatsAppService && requestTypes.AsyncWhatsAppMessage,
                                                  RequestTypeEnum, vacationRequest.TrackCode, new List<EmployeeModel>() { empMiniInfo }, null, null, _template, vacationRequest.VacationRequestId.GetValueOrDefault(), dataThread);

                        //this for send mail to next user
                        if (combinedVacationSendMail.NextUserId != 0)
                        {
                            List<System.Net.Mail.Attachment> attachments = new List<System.Net.Mail.Attachment>();

                            if (dataThread.VacationRequestAttachment)
                            {
                                Attachment attachment = GetVacationRequestAttachment(vacationRequest, logo, dataThread);
                                attachments.Add(attachment);
                            }
                            EmployeeModel nextUserMin = empRepository.GetEmployeeByUserType((int)Employees.Employee, (int)EmployeeTypes.HREmployee, combinedVacationSendMail.NextUserId, "", "");

                            // Status 0 is passed as the decision when building the template for
                            // the next signer's invitation.
                            EmailTemplateModel nextUserTemplate = MailBody(combinedVacationSendMail.NextUserSignatureLink, vacationRequest, 0, currentEmployeeModel, nextUserMin, empRepository, emailTemplateRepo);

                            SendSignatureNotification(requestTypes.SendEmailNotification,
                                                      dataThread.HasWhatsAppService && requestTypes.AsyncWhatsAppMessage,
                                                      RequestTypeEnum, vacationRequest.TrackCode, new List<EmployeeModel>() { nextUserMin }, null, attachments, nextUserTemplate, vacationRequest.VacationRequestId.GetValueOrDefault(), dataThread);
                        }

                        // For saving employeeCode to send mobile notification
                        int? userCode = empRepository.GetUserIdByEmployeeCode(vacationRequest.EmployeeId);

                        // When the request was created by someone other than the employee's own
                        // user, the creator also gets the refusal. If the employee created it, the
                        // employee mail above already covered them.
                        if (requestSignatureModel.Approved == (byte)model::RecordSignatures.NotApprove && vacationRequest.AddBy != userCode)
                        {
                            EmailTemplateModel emailTemplateModel_reject = MailBody(signatureLink, vacationRequest, requestSignatureModel.Approved, currentEmployeeModel, empModel, empRepository, emailTemplateRepo);

                            SendSignatureNotification(requestTypes.SendEmailNotification,
                                                      dataThread.HasWhatsAppService && requestTypes.AsyncWhatsAppMessage,
                                                      RequestTypeEnum, vacationRequest.TrackCode, new List<EmployeeModel>() { empModel }, null, null, emailTemplateModel_reject, vacationRequest.VacationRequestId.GetValueOrDefault(), dataThread);
                        }

                        // The creator gets an approval copy when their signature's approval
                        // finishes the department approval. For an intermediate approval, the copy
                        // also needs e-mail notification to be on.
                        if (vacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved && requestSignatureModel.Approved == (byte)RecordSignatures.Approve && vacationRequest.AddBy != userCode)
                        {
                            EmailTemplateModel emailTemplateModel_approve = MailBody(signatureLink, vacationRequest, requestSignatureModel.Approved, currentEmployeeModel, empModel, empRepository, emailTemplateRepo);

                            SendSignatureNotification(requestTypes.SendEmailNotification,
                                                      dataThread.HasWhatsAppService && requestTypes.AsyncWhatsAppMessage,
                                                      RequestTypeEnum, vacationRequest.TrackCode, new List<EmployeeModel>() { empModel }, null, null, emailTemplateModel_approve, vacationRequest.VacationRequestId.GetValueOrDefault(), dataThread);
                        }
                        else if (requestSignatureModel.Approved == (byte)RecordSignatures.Approve && vacationRequest.AddBy != userCode && requestTypes.SendEmailNotification)
                        {
                            EmailTemplateModel emailTemplateModel_another = MailBody(signatureLink, vacationRequest, requestSignatureModel.Approved, currentEmployeeModel, empModel, empRepository, emailTemplateRepo);

                            SendSignatureNotification(requestTypes.SendEmailNotification,
                                                      dataThread.HasWhatsAppService && requestTypes.AsyncWhatsAppMessage,
                                                      RequestTypeEnum, vacationRequest.TrackCode, new List<EmployeeModel>() { empModel }, null, null, emailTemplateModel_another, vacationRequest.VacationRequestId.GetValueOrDefault(), dataThread);
                        }

                        // this is workflow notification the multi layers of aprovement
                        if (combinedVacationSendMail.DisclaimerMailingList.Any())
                        {
                            EmailTemplateModel emailTemplateModel_disclaimer = GetEmailTemplateForRequest(disclaimerSignatureLink, vacationRequest, EmailTemplateCodes.DisclaimerRequestNotification, combinedVacationSendMail.DisclaimerMailingList, empRepository, emailTemplateRepo, dataThread.CurrEmployeeCode);


                            SendSignatureNotification(requestTypes.SendEmailNotification,
                                                      dataThread.HasWhatsAppService && requestTypes.AsyncWhatsAppMessage,
                                                      RequestType.DisclaimerRequest, vacationRequest.DisclaimerTrackCode.GetValueOrDefault(), combinedVacationSendMail.DisclaimerMailingList, null, null, emailTemplateModel_disclaimer, vacationRequest.VacationRequestId.GetValueOrDefault(), dataThread);
                        }

                        // On request acceptance, it is necessary to notify the request owner if this request has an email
                        if ((vacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved
                            || vacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Rejected)
                            && empMiniInfo.UserId > 0)
                        {
                            int? userIdForRequestSignature = empRepository.GetUserIdByEmployeeCode(vacationRequest.EmployeeId);
                            List<int> userIdzForNotificationTemplate = new List<int>();
                            userIdzForNotificationTemplate.Add(userIdForRequestSignature.GetValueOrDefault());

                            EmailTemplateModel emailTemplateModel_mobile = MailBody(signatureLink, vacationRequest, requestSignatureModel.Approved, currentEmployeeModel, empModel, empRepository, emailTemplateRepo);

                            SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)vacationRequest.UnitNumber, emailTemplateModel_mobile, userIdzForNotificationTemplate, dataThread);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Web, "Error Send Mail In Thread", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            }));
            // Background threads do not keep the process alive, so mail still queued when the
            // application shuts down is lost.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Writes audit entries for the batch on a background thread. Each saved signature is
        /// compared with the snapshot taken before the save. Department approval changes and new
        /// disclaimer signatures are recorded as well.
        /// </summary>
        private void LogDataLstSave(List<CombinedVacationsRequestSignatureModel> oldSignatures, List<double> unitNumberList)
        {
            LogDataThread logDataThread = GetLogDataThread();
            CombinedVacationsRequestRepository requestRepo = new CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            CombinedVacationsRequestSignatureRepository repository = new CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
            DisclaimerRequestSignatureRepository repoDisclaimer = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
            // Duplicate unit numbers are removed so each request is logged once, even when several
            // of its signatures were in the batch.
            List<double> unitNumberLst = unitNumberList.Distinct().ToList();

            Thread thread = new Thread(new ParameterizedThreadStart((t) =>
            {
                try
                {
                    List<Models.Base.LoggingModel> loggingLst = new List<Models.Base.LoggingModel>();
                    List<DisclaimerRequestSignatureModel> disclaimerSignature = new List<DisclaimerRequestSignatureModel>();
                    disclaimerSignature = repoDisclaimer.GetAllByRequestIdz(unitNumberLst);
                    List<CombinedVacationsRequestModel> allVacationRequest = requestRepo.GetVacationsByUnitNumberLst(unitNumberLst);

                    foreach
                    (double unitNumber in unitNumberLst)
                    {
                        List<CombinedVacationsRequestModel> vacationLst = allVacationRequest.Where(p => p.UnitNumber == unitNumber).ToList();
                        List<CombinedVacationsRequestSignatureModel> signList = repository.GetAll(unitNumber);
                        foreach (CombinedVacationsRequestSignatureModel newEntity in signList)
                        {
                            // Single requires exactly one snapshot per current signature. A
                            // signature created during the save has no snapshot, so Single throws,
                            // and the catch below logs the error in place of writing the batch.
                            CombinedVacationsRequestSignatureModel oldEntity = oldSignatures.Single(p => p.VacationRequestSignatureId == newEntity.VacationRequestSignatureId);
                            loggingLst.Add(new Models.Base.LoggingModel
                            {
                                Remarks = "Updating vacation  request Signatures",
                                RemarksAr = "تعديل اعتمادات طلب الأجازة    ",
                                AuditType = Models.Base.AuditTypes.ItemSave,
                                OldEntity = oldEntity,
                                NewEntity = newEntity
                            });
                        }

                        // A department decision is logged as a change from NotYet to the current
                        // value for every row of the request. The value is taken from the
                        // request's first row.
                        if (vacationLst.Any(p => p.DepartmentApproval != (byte)DepartmentApprovals.NotYet))
                        {
                            IEnumerable<model::CombinedVacationsRequestModel> vacation = allVacationRequest.Where(p => p.UnitNumber == unitNumber);
                            foreach (model::CombinedVacationsRequestModel vac in vacation)
                            {
                                loggingLst.Add(new Models.Base.LoggingModel
                                {
                                    Remarks = "Updating vacation  request Signatures",
                                    RemarksAr = "تعديل اعتمادات طلب الأجازة    ",
                                    AuditType = Models.Base.AuditTypes.ItemSave,
                                    OldEntity = new model::CombinedVacationsRequestModel
                                    {
                                        VacationRequestId = vac.VacationRequestId,
                                        DepartmentApproval = (byte)DepartmentApprovals.NotYet
                                    },
                                    NewEntity = new model::CombinedVacationsRequestModel
                                    {
                                        VacationRequestId = vac.VacationRequestId,
                                        DepartmentApproval = vacationLst.FirstOrDefault().DepartmentApproval
                                    }
                                });
                            }
                        }

                        // Disclaimer signatures created for the request are logged with no old
                        // entity.
                        if (disclaimerSignature.Count > 0)
                        {
                            IEnumerable<DisclaimerRequestSignatureModel> disclaimer = disclaimerSignature.Where(p => p.RequestCode == unitNumber);
                            foreach (DisclaimerRequestSignatureModel dto in disclaimer)
                            {
                                loggingLst.Add(new Models.Base.LoggingModel
                                {
                                    Remarks = "Add Disclaimer From vacation  Signatures",
                                    RemarksAr = "إضافة اعتمادات طلب إخلاء طرف من الأجازة  ",
                                    AuditType = Models.Base.AuditTypes.ItemDeleted,
                                    OldEntity = null,
                                    NewEntity = dto
                                });
                            }
                        }
                    }

                    // All entries go to the logging store in one call, and only when there is
                    // something to log.
                    if (loggingLst.Count > 0)
                        LogAsyncThread(logDataThread.HttpContext,
                            logDataThread.UserCode,
                            SystemMenus.VacationRequestSignature,
                            loggingLst,
                            logDataThread.ConnectionString,
                            logDataThread.LoggingConnectionString,
                            logDataThread.AppConnectionString,
                            logDataThread.BranchId);
                }

                catch (Exception ex)
                {
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Web, "Log Data Error From Menu:VacationRequestSignature", logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
                }

            }));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Builds a vacation notification template. emptype picks the pending, approved or rejected
        /// template for the employee's level, and afterTrackEmailTemplateCode, when given, replaces
        /// that choice. Other emptype values leave an empty template model unless an after-track
        /// code is given.
        /// </summary>
        private EmailTemplateModel MailBody(string signatureLink, model::CombinedVacationsRequestModel vacationRequest, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = null)
        {
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(vacationRequest.EmployeeId);

            EmailTemplateModel mailTemplate = new EmailTemplateModel();
            switch (emptype)
            {
                case (int)DepartmentApprovals.NotYet:
                    mailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.VacationRequestNotification, employee.LevelCode.GetValueOrDefault());
                    break;
                case (int)DepartmentApprovals.Approved:
                    mailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.VacationRequestApprovalNotification, employee.LevelCode.GetValueOrDefault());
                    break;
                case (int)DepartmentApprovals.Rejected:
                    mailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.VacationRequestRejectNotification, employee.LevelCode.GetValueOrDefault());
                    break;
            }

            if (afterTrackEmailTemplateCode != null)
            {
                mailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
            }

            CombinedVacationsRequestFields fields = GetTemplateFields(signatureLink, vacationRequest, signatoryEmployee, receiverUser, employee);

            // Body and optional plain-message template are both filled from the same fields. The
            // message template is also stripped of HTML so it can be sent as plain text.
            mailTemplate.Body = mailTemplate.Body.RazorParse(fields);

            if (!string.IsNullOrEmpty(mailTemplate.MessageTemplate))
            {
                mailTemplate.MessageTemplate = mailTemplate.MessageTemplate.RazorParse(fields);
                mailTemplate.MessageTemplate = mailTemplate.MessageTemplate.HTMLStripper();
            }

            #region SubjectAppendAppend
            // Besides the employee name, the subject suffix can carry the vacation type name from
            // the fields. Unknown codes add only a space.
            if (mailTemplate.SubjectAppendCode != null)
            {
                string subjectAppendItem = string.Empty;
                switch (mailTemplate.SubjectAppendCode.Value)
                {
                    case (int)SubjectAppendItems.EmployeeNameAr:
                        subjectAppendItem = employee.Arabic_Name;
                        break;
                    case (int)SubjectAppendItems.EmployeeNameEn:
                        subjectAppendItem = employee.English_Name;
                        break;
                    case (int)SubjectAppendItems.VacationTypeNameAr:
                        subjectAppendItem = fields.VacationTypeNameAr;
                        break;
                    case (int)SubjectAppendItems.VacationTypeNameEn:
                        subjectAppendItem = fields.VacationTypeName;
                        break;
                }
                mailTemplate.Subject = mailTemplate.Subject + " " + subjectAppendItem;
            }
            #endregion

            return mailTemplate;
        }

        /// <summary>
        /// Sends one template to one employee as a combined vacation request mail for the given
        /// track, with optional attachments and the thread snapshot.
        /// </summary>
        private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, List<Attachment> attachments, int trackId, long vacationRequestId, SendEmailDataThread dataThread = null)
        {
            List<EmployeeModel> user = new List<EmployeeModel> { employee };
            SendMailWithEmbeddedImagesAsync(RequestType.CombinedVacationsRequest, trackId, user, null, attachments, emailTemplate.Subject, emailTemplate.Body, vacationRequestId, dataThread);
        }
        /// <summary>
        /// Sends Firebase pushes for each saved row on a background thread, plus a disclaimer push
        /// where one applies. Config, connection string, language and user are read on the request
        /// thread. Each row overwrites two shared notification models in turn, so every field used
        /// must be set again for each item.
        /// </summary>
        private void SendFirebaseNotification(List<CombinedVacationSendMailThread> combinedVacationSendMailLst)
        {
            bool addDisclaimerRequest = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFAddDisclaimerRequestAfterResignationApproval").ConfigValue);
            FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
            firebaseNotification.RequestType = RequestTypeInt;
            firebaseNotification.ConnectionString = this.ConnectionString;
            firebaseNotification.CurrentLanguage = this.CurrentLanguage;
            firebaseNotification.CurrentUserCode = CurrentUser.UserCode;

            FirebaseNotificationCommenModel firebaseNotificationDisclaimer = new FirebaseNotificationCommenModel();
            firebaseNotificationDisclaimer.RequestType = RequestTypeInt;
            firebaseNotificationDisclaimer.ConnectionString = this.ConnectionString;
            firebaseNotificationDisclaimer.CurrentLanguage = this.CurrentLanguage;
            firebaseNotificationDisclaimer.CurrentUserCode = CurrentUser.UserCode;

            DisclaimerRequestSignatureRepository repositorySignature = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
            SendEmailDataThread dataThread = GetSendEmailDataThread();

            Thread thread = new Thread(new ParameterizedThreadStart((t) =>
            {
                try
                {
                // nextNotification carries the template code chosen for the previous item. It
                // becomes the starting code when none of the cases below matches.
                int nextNotification = 0;
                foreach (CombinedVacationSendMailThread combinedVacationSendMail in combinedVacationSendMailLst)
                {
                    firebaseNotification.NextUserId = combinedVacationSendMail.NextUserId;
                    firebaseNotification.AddBy = combinedVacationSendMail.VacationRequest.AddBy;
                    firebaseNotification.EmployeeCode = combinedVacationSendMail.VacationRequest.EmployeeId;
                    firebaseNotification.RequestDate = combinedVacationSendMail.VacationRequest.AddDate;
                    firebaseNotification.TrackCode = combinedVacationSendMail.VacationRequest.TrackCode;
                    firebaseNotification.UserIdZAfterTrack = combinedVacationSendMail.UserIdZAfterTrack;

                    firebaseNotification.NotificationTemplateCode = firebaseNotification.NotificationTemplateCode = nextNotification;
                    // Template choice: no next signer gives the first-sign-created template;
                    // otherwise the signer's approve or refuse decision chooses it.
                    if (combinedVacationSendMail.NextUserId == 0)
                    {
                        firebaseNotification.NotificationTemplateCode = nextNotification = MobileNotificationTemplate.RequestFirstSignCreated;
                    }
                    else if (combinedVacationSendMail.RequestSignatureModel.Approved == (byte)RecordSignatures.Approve)
                    {
                        firebaseNotification.NotificationTemplateCode = nextNotification = MobileNotificationTemplate.RequestSignApprove;
                    }
                    else if (combinedVacationSendMail.RequestSignatureModel.Approved == (byte)RecordSignatures.NotApprove)
                    {
                        firebaseNotification.NotificationTemplateCode = nextNotification = MobileNotificationTemplate.RequestSignRejected;
                    }
                    firebaseNotification.FirebaseRequestDataModel = new Models.WorkFlow.FirebaseRequestDataModel
                    {
                        RequestId = combinedVacationSendMail.RequestSignatureModel.VacationRequestId,
                        SignatureId = combinedVacationSendMail.NextSignId,
                        StepNumber = combinedVacationSendMail.StepNumber,
                        RequestStatus = combinedVacationSendMail.NextUserId > 0 ? (byte)(Models.Base.RecordSignatures)Enum.Parse(typeof(Models.Base.RecordSignatures), ((int)Models.Base.RecordSignatures.Pending).ToString()) : combinedVacationSendMail.RequestSignatureModel.Approved,
                        RequestType = RequestTypeInt
                    };
                    firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(combinedVacationSendMail.VacationRequest, firebaseNotification);
                    // Once the department has decided, the code switches to the final approve or
                    // reject template, and a second body for that after-track message is built.
                    if (combinedVacationSendMail.VacationRequest.DepartmentApproval != (byte)DepartmentApprovals.NotYet)
                    {
                        firebaseNotification.NotificationTemplateCode = combinedVacationSendMail.VacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved ? MobileNotificationTemplate.RequestApprove : MobileNotificationTemplate.RequestRejected;
                        firebaseNotification.MobileNotificationTemplateAfterTrackModel = GetNotificationFieldForRequest(combinedVacationSendMail.VacationRequest, firebaseNotification);
                    }
                    SendFirebaseNotificationSig(firebaseNotification);
                    // The disclaimer push goes out when the config flag is set or the department
                    // has approved. It points at the disclaimer request's first-step signature for
                    // this unit number.
                    if (addDisclaimerRequest 
                        || combinedVacationSendMail.VacationRequest.DepartmentApproval == (byte)DepartmentApprovals.Approved)
                    {

                        long signatureIdForNotification = repositorySignature.GetSignatureIdForNotificationFirstSign(combinedVacationSendMail.VacationRequest.UnitNumber);
                        firebaseNotificationDisclaimer.UserIdz = combinedVacationSendMail.UserIdzForDisclaimer;
                        firebaseNotificationDisclaimer.RequestType = RequestTypeInt;
                        firebaseNotificationDisclaimer.TrackCode = combinedVacationSendMail.VacationRequest.DisclaimerTrackCode.GetValueOrDefault();

                        firebaseNotificationDisclaimer.MailingList = combinedVacationSendMail.DisclaimerMailingList;

                        firebaseNotification.NotificationTemplateCode = firebaseNotificationDisclaimer.NotificationTemplateCode = nextNotification;
                        if (combinedVacationSendMail.NextUserId == 0)
                        {
                            firebaseNotificationDisclaimer.NotificationTemplateCode = nextNotification = MobileNotificationTemplate.DisclaimerRequestFirstSignCreated;
                        }
                        else if (combinedVacationSendMail.RequestSignatureModel.Approved == (byte)RecordSignatures.Approve)
                        {
                            firebaseNotificationDisclaimer.NotificationTemplateCode = nextNotification = MobileNotificationTemplate.DisclaimerRequestSignApprove;
                        }
                        else if (combinedVacationSendMail.RequestSignatureModel.Approved == (byte)RecordSignatures.NotApprove)
                        {
                            firebaseNotificationDisclaimer.NotificationTemplateCode = nextNotification = MobileNotificationTemplate.DisclaimerRequestSignRejected;
                        }
                        firebaseNotificationDisclaimer.MobileNotificationTemplateModel = GetNotificationFieldForRequest(combinedVacationSendMail.VacationRequest, firebaseNotificationDisclaimer);
                        firebaseNotificationDisclaimer.FirebaseRequestDataModel = new Models.WorkFlow.FirebaseRequestDataModel
                        {
                            RequestId = (long)combinedVacationSendMail.RequestSignatureModel.UnitNumber,
                            SignatureId = signatureIdForNotification,
                            StepNumber = 1,
                            RequestType = (int)RequestType.DisclaimerRequest
                        };
                        base.SendFirebaseNotification(firebaseNotificationDisclaimer);
                    }
                }
                }
                catch (Exception ex)
                {
                    // Any exception ends the remaining pushes and is written to the error log for
                    // the captured user and branch.
                    LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Error Send Firebase Notification Thread ", dataThread.AppConnectionString, dataThread.BranchId, dataThread.UserCode);
                }
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Fills a mobile template for the given template code and request type. The receiver is
        /// the next signer when NextUserId is set, and the requesting employee otherwise. The
        /// signatory is always the current user's employee record.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(model::CombinedVacationsRequestModel vacationRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(vacationRequest.EmployeeId);
            EmployeeModel signatoryEmployee = empRepository.GetEmployeeByUserType((int)Employees.Employee, (int)EmployeeTypes.HREmployee, firebaseNotification.CurrentUserCode, "", "");
            EmployeeModel empMiniReqModel = empRepository.GetEmpMiniInfo(vacationRequest.EmployeeId);

            MobileNotificationTemplateRepository mobileNotificationTemplateRepo = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            MobileNotificationTemplateModel mobileTemplate = mobileNotificationTemplateRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            EmployeeModel signatoryIndividual;
            if (firebaseNotification.NextUserId != 0)
            {
                signatoryIndividual = empRepository.GetEmployeeByUserType((int)Employees.Employee, (int)EmployeeTypes.HREmployee, firebaseNotification.NextUserId, "", "");
            }
            else
            {
                signatoryIndividual = employee;
            }

            CombinedVacationsRequestFields fields = GetTemplateFields(firebaseNotification.SignatureLink, vacationRequest, signatoryEmployee, signatoryIndividual, employee);
            mobileTemplate.Body = mobileTemplate.Body.RazorParse(fields);
            // The English and Arabic bodies are parsed separately from the same fields, so both
            // languages must use the same placeholder names.
            mobileTemplate.Arabic_Body = mobileTemplate.Arabic_Body.RazorParse(fields);
            return mobileTemplate;
        }

        /// <summary>
        /// Maps request and employee data onto the placeholder object used by e-mail and mobile
        /// templates. Dates use yyyy-MM-dd, and missing dates become DateTime's default. A null
        /// signatory or receiver gives empty names, but employee must not be null.
        /// </summary>
        private static CombinedVacationsRequestFields GetTemplateFields(string signatureLink, model::CombinedVacationsRequestModel vacationRequest, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, EmployeeModel employee)
        {
            CombinedVacationsRequestFields fields = new CombinedVacationsRequestFields();
            fields.EmployeeName = employee.English_Name;
            fields.EmployeeNameAr = employee.Arabic_Name;
            fields.DepartmentName = employee.DepartmentName;
            fields.DepartmentNameAr = employee.DepartmentNameAr;
            fields.SectionName = employee.SectionName;
            fields.SectionNameAr = employee.SectionNameAr;
            fields.RequestDate = vacationRequest.AddDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            // The day count shown is the request's summed total over all detail rows.
            fields.DaysCount = vacationRequest.SumDaysCount.ToString();
            fields.FromDate = vacationRequest.FromDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.ToDate = vacationRequest.ToDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.VacationTypeName = vacationRequest.VacationTypeName;
            fields.VacationTypeNameAr = vacationRequest.VacationTypeNameAr;
            fields.PositionName = employee.PositionName;
            fields.PositionNameAr = employee.PositionNameAr;
            fields.EmployeeCode = employee.EmployeeCode.ToString();
            fields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            fields.ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name;
            fields.ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name;
            fields.SignatureLink = signatureLink;

            return fields;
        }
        #endregion




        #endregion Bridge

    }
}
