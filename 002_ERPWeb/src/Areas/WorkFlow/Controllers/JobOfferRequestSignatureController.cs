/*
 * Handles the signing step for job offer requests in a workflow. A signer opens the pending list
 * (Index, then JobOfferRequestSignature_Read), which the workflow API returns with candidate names
 * filled in locally. The GET Save builds a preview of the job offer from the latest stored offer
 * and the job's offer parameters. The POST Save records one or more signatures through the API,
 * cancels the offer on rejection and, once the department has approved, emails the candidate the
 * offer as a PDF report attachment. GetEmailBody fills placeholders in the stored email text with
 * the offer's parameter values.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.Recruitment.Services;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.Recruitment;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.UI;
using Telerik.Reporting;
using Telerik.Reporting.Processing;
using Telerik.Reporting.XmlSerialization;
using CrystalDecisions.Shared;
using System.Drawing.Printing;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class JobOfferRequestSignatureController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = (RequestType)RequestTypeInt;
        private const int RequestTypeInt = 58;
        private readonly IApiWorkFlowService _apiWorkFlowService;
        private readonly IJobOfferService _jobOfferService;
        private readonly IRecruitJobCandidatesService _jobCandidatesService;
        private readonly IRecruitJobService _recruitJobService;
        /// <summary>
        /// TempData.Peek reads the flag without marking it for removal, so the value stays
        /// available across later requests; it reads as false when nothing has been stored yet.
        /// Index resets it to false on each visit.
        /// </summary>
        private bool JObOfferRequestTrackIsOrdered { get { return (bool)(TempData.Peek("JObOfferRequestTrackIsOrdered") ?? false); } set { TempData["JObOfferRequestTrackIsOrdered"] = value; } }
        public JobOfferRequestSignatureController(IApiWorkFlowService apiWFService, IJobOfferService jobOfferService, IRecruitJobCandidatesService jobCandidatesService,IRecruitJobService recruitJobService)
        {
            _jobCandidatesService = jobCandidatesService;
            _apiWorkFlowService = apiWFService;
            _jobOfferService = jobOfferService;
            // Puts this controller's request type into the integration manager's header data when
            // the controller is built, before any action calls the workflow API through
            // _apiWorkFlowService.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
            _recruitJobService = recruitJobService;
        }

        /// <summary>
        /// Loads the request type's rules from the API so the view knows whether approving or
        /// refusing must carry a comment. The optional requestId is passed to the view only when
        /// supplied. Permission 15340 is checked last, so an unauthorized user gets the
        /// UnAuthorized view after the ViewBag values are already set.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse =
                await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            ApiRequestTypeModel result = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            JObOfferRequestTrackIsOrdered = false;
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;
            return !CheckAuthorization(15340) ? View(UnAuthorized) : View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> JobOfferRequestSignature_Read([Kendo.Mvc.UI.DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request, RequestSearch searchModel)
        {
            ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);

            // The user and request type are overwritten on the server, whatever the client sent,
            // so the grid only ever lists this user's signatures for request type 58.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>> response =
                await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            PagingResult<ApiMasterRequestsSignatureModel> JObOfferRequestSignatureList = response.Response;

            // A missing API result becomes an empty page, so the grid receives an empty data set
            // instead of a null.
            if (JObOfferRequestSignatureList == null)
                JObOfferRequestSignatureList = new PagingResult<ApiMasterRequestsSignatureModel>();

            // Candidate names are not part of the API result; each row is filled with the
            // candidate's Arabic name through one repository lookup per row, whatever the current
            // language.
            foreach (var item in JObOfferRequestSignatureList.Items.ToList())
            {
                item.MasterRequestCodeNavigation.JobOfferRequest.CandidateName = foreignerUserRepository.GetForeignerById(item.MasterRequestCodeNavigation.JobOfferRequest.ForeignerUserCode).Arabic_Name;
            }

            return(Json(ConvertPagingResultToDataSourceResult(JObOfferRequestSignatureList),
                JsonRequestBehavior.AllowGet));
        }

        /// <summary>
        /// Returns the full signature history of one master request as a partial view for a status
        /// popup.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWorkFlowService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// The id here is a job offer code; the API maps it to its workflow request id. A result of
        /// 0 means no request exists, and the partial is rendered with no model instead of calling
        /// the API a second time.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatusByJobOfferCode(int id)
        {
            WebApiResponse<int> request = await _apiWorkFlowService.GetJobOfferRequestId(id);
            var result = request.Response;

            if (result == 0)
            {
                return PartialView("_JobOfferRequestSignaturesStatus");
            }

            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWorkFlowService.GetMasterRequestsSignatures(result);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_JobOfferRequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// Builds the signing form for one signature. It loads the master request, then assembles a
        /// JobOfferModel preview in ViewBag.JobOffer from the email template, the most recent
        /// existing offer for the same candidate and job, and the job's offer parameters. The
        /// returned model carries the signature id, the request id and the signer's step number.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            WebApiResponse<ApiMasterRequestsModel> getjobOfferRequestresponse = await _apiWorkFlowService.GetJobOfferRequestByMasterCode(model.MasterRequestCode);
            var request = getjobOfferRequestresponse.Response;
            // A request with MainType greater than 0 is a child request: its job offer data lives
            // on the parent, so it is copied onto the child and the parent link is cleared. Later
            // lines read request.JobOfferRequest and depend on this.
            if (request != null && request.MainType > 0)
            {
                request.JobOfferRequest = request.ParentRequestNavigation.JobOfferRequest;
                request.ParentRequestNavigation = null;
            }

            ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);

            // Picks the signature with this id whose Turn is 0. SingleOrDefault throws if more
            // than one row matches; if none matches, the step number falls back to 0.
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.Where(p => p.MasterRequestSignatureCode == id).SingleOrDefault(p => p.Turn == 0);
            model.StepNumber = signature?.StepNumber ?? 0;

            ForeignerUserModel candidateName = foreignerUserRepository.GetForeignerById(request.JobOfferRequest.ForeignerUserCode);

            ViewBag.CandidateName = candidateName.Arabic_Name;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);

            var recruitJob = _recruitJobService.GetById(request.JobOfferRequest.RecruitJobCode, CurrentLanguage);

            SectionRepository sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);

            var section = sectionRepository.GetSectionByCode(request.JobOfferRequest.SectionCode);
            // The section name follows the UI language: Arabic name for Arabic, the default name
            // otherwise.
            ViewBag.sectionName = CurrentLanguage == Languages.Arabic ? section.Arabic_Name : section.Name;

            // Get jobOffer EmailTemplate

            EmailTemplateModel emailTemplate = emailTemplateRepo.GetEmailTemplateByJobType(46, recruitJob.GeneralTypeCode, recruitJob.JobTypeCode);

            // The offer's creation date is the client's local time, stored in both Gregorian and
            // Hijri form.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            JobOfferModel jobOffer = new JobOfferModel();

            jobOffer.ForeignerUserCode = request.JobOfferRequest.ForeignerUserCode;
            jobOffer.RecruitJobCode = request.JobOfferRequest.RecruitJobCode;
            jobOffer.CreatedBy = CurrentUser.UserCode;
            jobOffer.CreationDate = clientDateTime;
            jobOffer.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            // The template's subject and body are only defaults; they are replaced below when the
            // candidate already has an offer for this job.
            jobOffer.EmailSubject = emailTemplate.Subject;
            jobOffer.EmailContent = emailTemplate.Body;

            List<JobOfferModel> ListJobOffe = _jobCandidatesService.GetJobOffer(CurrentLanguage, request.JobOfferRequest.RecruitJobCode, request.JobOfferRequest.ForeignerUserCode); ;
            var lastOfferId = 0;
            // With earlier offers, the newest one is the one with the highest JobOfferCode, and
            // its subject and body are reused. For example offers 12 and 17 give lastOfferId 17.
            // If every code is null, Max yields null and the id becomes 0; with no earlier offers
            // it stays 0 as well.
            if (ListJobOffe.Count > 0)
            {
                lastOfferId = ListJobOffe.Max(p => p.JobOfferCode) ?? 0;
                JobOfferModel lastofferRow = ListJobOffe.Where(p => p.JobOfferCode == lastOfferId)
                           .FirstOrDefault();
                jobOffer.EmailSubject = lastofferRow.EmailSubject;
                jobOffer.EmailContent = lastofferRow.EmailContent;
            }

            // lastOffer may be null, which is why each parameter value below is guarded with a
            // null check.
            JobOfferModel lastOffer = _jobOfferService.GetOfferDetailsById(lastOfferId, CurrentLanguage);
            List<JobOfferDetailModel> jobOfferDetails = new List<JobOfferDetailModel>();
            List<RecruitJobOfferParameterModel> jobOfferParameters = _recruitJobService.GetJobOfferParameters(request.JobOfferRequest.RecruitJobCode, CurrentLanguage);

            // One detail row is produced for every parameter configured on the job, ordered by its
            // step number. Values are copied from the matching parameter of the last offer; a
            // parameter the last offer lacks gets null values.
            foreach (RecruitJobOfferParameterModel jobOfferParameterModel in jobOfferParameters)
            {
                jobOfferDetails.Add(new JobOfferDetailModel()
                {
                    JobOfferParameterCode = jobOfferParameterModel.JobOfferParameterCode,
                    OrderNo = jobOfferParameterModel.StepNumber,
                    ParameterType = jobOfferParameterModel.ParameterType,
                    ParameterName = jobOfferParameterModel.Name,
                    ParameterNameAr = jobOfferParameterModel.Arabic_Name,
                    ParameterValue = lastOffer != null ? lastOffer.JobOfferDetails.Where(p => p.JobOfferParameterCode == jobOfferParameterModel.JobOfferParameterCode).Select(s => s.ParameterValue).FirstOrDefault() : null,
                    ParameterValue2 = lastOffer != null ? lastOffer.JobOfferDetails.Where(p => p.JobOfferParameterCode == jobOfferParameterModel.JobOfferParameterCode).Select(s => s.ParameterValue2).FirstOrDefault() : null,
                    ParameterValueEn = lastOffer != null ? lastOffer.JobOfferDetails.Where(p => p.JobOfferParameterCode == jobOfferParameterModel.JobOfferParameterCode).Select(s => s.ParameterValueEn).FirstOrDefault() : null
                });
            }

            jobOffer.JobOfferDetails = jobOfferDetails;

            RecruitEmployeeModel candidateNameAndEmail = _jobCandidatesService.GetCandidateNameAndEmail(request.JobOfferRequest.ForeignerUserCode);
            jobOffer.CandidateName = CurrentLanguage == Languages.Arabic ? candidateNameAndEmail.Arabic_Name : candidateNameAndEmail.Name;
            jobOffer.CandidateEmail = candidateNameAndEmail.Email;
            jobOffer.RecruitJobName = _recruitJobService.GetJobName(request.JobOfferRequest.RecruitJobCode, CurrentLanguage);
            // Details can be viewed when an earlier offer exists, unless that latest offer is
            // already Signed or Refused, in which case the flag is turned off again below.
            ViewBag.IsViewDetails = ListJobOffe.Count > 0;
            // The serial number comes from the highest existing serial for this candidate and job.
            jobOffer.SerialNumber = _jobOfferService.GetMaxSerialNumber(jobOffer.ForeignerUserCode, jobOffer.RecruitJobCode);

            if (lastOffer != null && (lastOffer.OfferStatus == (int)JobOfferStatus.Signed || lastOffer.OfferStatus == (int)JobOfferStatus.Refused))
            {
                ViewBag.IsViewDetails = false;
            }

            ViewBag.RequestModel = request;

            // The comment-mandatory flags are read here from the local request-type repository,
            // while Index reads the same flags through the workflow API.
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            ViewBag.JobOffer = jobOffer;

            return PartialView(model);
        }

        /// <summary>
        /// Saves a batch of signatures posted as JSON. If any entry still has Approved equal to 0
        /// (no choice made), the whole batch is refused before anything is saved. Each entry is
        /// then saved on its own, so one failing entry does not stop the others.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel",
       JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status = false;
            string message = string.Empty;

            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });

            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;
                    // Stamps the signature with the client time, its Hijri date, the current user
                    // and the request type before it is sent to the API.
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    WebApiResponse<int> response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // anySaved records whether at least one entry was stored, and anyException
                    // whether at least one failed. Together they pick the final message.
                    anySaved |= status;
                    if (status)
                    {
                        WebApiResponse<ApiMasterRequestsModel>
                            result = await _apiWorkFlowService.GetJobOfferRequestByMasterCode(
                                model.MasterRequestCode);
                        ApiMasterRequestsModel masterRequest = result.Response;
   
                        EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(
                            0, (byte)UserTypes.DirectManager, CurrentUser.UserCode);

                        // The same child-to-parent copy as in the GET Save, so
                        // masterRequest.JobOfferRequest is set for child requests before it is
                        // used.
                        if (masterRequest != null && masterRequest.MainType > 0)
                        {
                            masterRequest.JobOfferRequest = masterRequest.ParentRequestNavigation.JobOfferRequest;
                            masterRequest.ParentRequestNavigation = null;
                        }
                        // A rejected signature cancels the linked job offer with the
                        // CandidateRefuse status. An approved one leaves the offer unchanged.
                        if (model.Approved == (int)RequestSignatureReply.Rejected)
                            _jobOfferService.CancelJobOffer(masterRequest.JobOfferRequest.JobOfferCode.GetValueOrDefault(), CurrentLanguage, (byte)JobOfferStatus.CandidateRefuse);
                        JobOfferModel jobOffer = _jobOfferService.GetById(masterRequest.JobOfferRequest.JobOfferCode.GetValueOrDefault(), CurrentLanguage);
                        List<MailAddress> mailingList = GetToMailingList(new List<int>() { masterRequest.JobOfferRequest.ForeignerUserCode });
                        // The candidate is emailed only when at least one valid address was found
                        // and the request's DepartmentApproval equals 1. The message carries the
                        // offer PDF and the body built by GetEmailBody, and is tagged with the
                        // offer code and the Published status.
                        if (mailingList != null && mailingList.Any() && masterRequest.DepartmentApproval == 1)
                        {
                            List<Attachment> attachments = GetAttachments(jobOffer.JobOfferCode.GetValueOrDefault());
                            SendMailWithEmbeddedImagesAsync(ConnectionString, mailingList, null, attachments
                            , jobOffer.EmailSubject, GetEmailBody(jobOffer), Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "SendOfferForCndidate", jobOffer.JobOfferCode.GetValueOrDefault(), (int)JobOfferStatus.Published);
                        }
                    }
                    else
                    {
                        anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save JOb Offer Request Signature Error");
                }
            }
            // Failure is reported only when nothing was saved. message is not assigned anywhere in
            // this method, so the generic SaveFailed text is returned.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }

            //Start workflow manager to load signature concurrency
            StartWorkFlowHub((RequestType)RequestTypeInt);
            // Example: two entries where the first saves and the second fails give status true
            // with the partial-success message. An empty list sets neither flag and returns the
            // full-success message.
            if (anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });

        }

        /// <summary>
        /// Returns a list holding one PDF of the offer. The WFViewReportInCrystal configuration
        /// value chooses between the Crystal Reports and Telerik renderers.
        /// </summary>
        public List<Attachment> GetAttachments(int jobOfferCode)
        {
            List<Attachment> attachments = new List<Attachment>();
            bool WFViewReportInCrystal = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFViewReportInCrystal").ConfigValue);
            if (WFViewReportInCrystal)
            {
                Attachment crystalReport = GetCrystalReport(jobOfferCode);
                attachments.Add(crystalReport);
            }
            else
            {
                Attachment teleriKReport = GetTeleriKReport(jobOfferCode);
                attachments.Add(teleriKReport);
            }
            return attachments;
        }

        /// <summary>
        /// Prefers a branch-specific report stored under Custom/&lt;branch database name&gt; and
        /// falls back to the shared RecruitmentOffers.rpt when that file does not exist.
        /// </summary>
        private static Attachment GetCrystalReport(int jobOfferCode)
        {
            var path = @"Areas/Recruitment/Reports/Rpt/Custom/" + CommonHelper.SelectedBranch.DatabaseName + "/RecruitmentOffers.rpt";
            var physicalPath = System.IO.Path.Combine(CommonHelper.ApplicationPath, path);
            if (!System.IO.File.Exists(physicalPath))
            {
                path = @"Areas/Recruitment/Reports/Rpt/RecruitmentOffers.rpt";
                physicalPath = System.IO.Path.Combine(CommonHelper.ApplicationPath, path);
            }
            // The Crystal selection formula limits the report to the one offer, for example
            // {Rec_JobOffer.JobOfferCode}=17.
            var sqlstring = "{Rec_JobOffer.JobOfferCode}=" + jobOfferCode;

            FormulaFieldModel formulas = new FormulaFieldModel();
            // Formula values are wrapped in single quotes so Crystal reads them as string literals
            // and not as formula expressions.
            formulas.Company = "'" + CommonHelper.BranchNameAr + "'";

            formulas.UserName = "'" + CommonHelper.CurrentUser.UserName + "'";
            CrystalDecisions.CrystalReports.Engine.ReportDocument reportDocument = CrystalReportHelper.ConfigureCrystalReport(physicalPath.ToString(), sqlstring.ToString(), formulas, "", "", false, false, true);
            System.IO.Stream oStream = reportDocument.ExportToStream(ExportFormatType.PortableDocFormat);
            // The exported stream is rewound so the mail attachment reads the PDF from its first
            // byte. The report document is closed and disposed after export, but the stream is
            // left open because the Attachment still needs it.
            oStream.Seek(0, System.IO.SeekOrigin.Begin);
            reportDocument.Close();
            reportDocument.Dispose();
            string name = "RecruitmentOffers.pdf";
            return new Attachment(oStream, name, "application/pdf");
        }

        /// <summary>
        /// Loads the Telerik report definition from its XML (.trdx) file, points its SQL data
        /// source at the current branch's connection and narrows the query to one offer before
        /// rendering it to PDF.
        /// </summary>
        private static Attachment GetTeleriKReport(int jobOfferCode)
        {
            var path = @"Areas/Recruitment/Reports/RecruitmentOffers.trdx";
            var physicalPath = System.IO.Path.Combine(CommonHelper.ApplicationPath, path);
            Telerik.Reporting.Report report;
            using (System.IO.FileStream fs = new System.IO.FileStream(physicalPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();

                report = (Telerik.Reporting.Report)xmlSerializer.Deserialize(fs);
            }
            var ds = (report.DataSource as SqlDataSource);
            ds.ConnectionString = CommonHelper.BranchAppConnection;
            // The filter is appended to the stored select command as text, so the report's query
            // must end where a WHERE clause can follow, for example "select ... from Rec_JobOffer"
            // becomes "select ... from Rec_JobOffer where [Rec_JobOffer].[JobOfferCode] = 17".
            var filter = " where [Rec_JobOffer].[JobOfferCode] = " + jobOfferCode;
            var selectdata = (report.DataSource as SqlDataSource).SelectCommand;
            (report.DataSource as SqlDataSource).SelectCommand = selectdata + filter;

            ReportProcessor reportProcessor = new ReportProcessor();
            // A StandardPrintController renders without the print-progress dialog that the default
            // controller would try to show on the server.
            System.Drawing.Printing.StandardPrintController printController = new System.Drawing.Printing.StandardPrintController();
            reportProcessor.PrintController = printController;
            RenderingResult result = reportProcessor.RenderReport("PDF", report, null);
            byte[] bytes = result.DocumentBytes;

            System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes);
            stream.Position = 0;

            // The attachment is named after the report's Name property, while the Crystal path
            // always uses RecruitmentOffers.pdf.
            return new Attachment(stream, report.Name + ".pdf");
        }

        /// <summary>
        /// Looks up the given candidates' emails and drops any address IsValidEmailAddress rejects,
        /// so no invalid entry reaches the MailAddress constructor. Each remaining address gets the
        /// candidate's Name as its display name.
        /// </summary>
        private List<MailAddress> GetToMailingList(List<int> lstForeignerUser)
        {
            ForeignerUserRepository foreignerUserRepo = new ForeignerUserRepository(ConnectionString, CurrentLanguage);

            List<ForeignerUserModel> foreignerUsers = foreignerUserRepo.GetEmailForeignerUser(lstForeignerUser);
            return foreignerUsers.Where(p => IsValidEmailAddress(p.Email))
                .Select(user => new MailAddress(user.Email, user.Name)).ToList();
        }

        private string GetEmailBody(JobOfferModel model)
        {
            if (string.IsNullOrEmpty(model.EmailContent))
                return string.Empty;
            LookupRepository lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);

            // Get currencies
            List<CurrencyModel> currenies = lookupRepo.GetCurriences();

            List<RecruitJobOfferParameterModel> jobOfferParameters = _recruitJobService.GetJobOfferParameters(model.RecruitJobCode, CurrentLanguage);

            //replace fields names with data
            string text = model.EmailContent;
            // init offer details
            JobOfferModel lastOffer = _jobOfferService.GetOfferDetailsById(model.JobOfferCode.GetValueOrDefault(), CurrentLanguage);
            // Same detail-building step as in the GET Save, but the values come from the offer
            // being emailed (model.JobOfferCode), not from the latest earlier offer.
            List<JobOfferDetailModel> jobOfferDetails = new List<JobOfferDetailModel>();

            foreach (RecruitJobOfferParameterModel jobOfferParameterModel in jobOfferParameters)
            {
                jobOfferDetails.Add(new JobOfferDetailModel()
                {
                    JobOfferParameterCode = jobOfferParameterModel.JobOfferParameterCode,
                    OrderNo = jobOfferParameterModel.StepNumber,
                    ParameterType = jobOfferParameterModel.ParameterType,
                    ParameterName = jobOfferParameterModel.Name,
                    ParameterNameAr = jobOfferParameterModel.Arabic_Name,
                    ParameterValue = lastOffer != null ? lastOffer.JobOfferDetails.Where(p => p.JobOfferParameterCode == jobOfferParameterModel.JobOfferParameterCode).Select(s => s.ParameterValue).FirstOrDefault() : null,
                    ParameterValue2 = lastOffer != null ? lastOffer.JobOfferDetails.Where(p => p.JobOfferParameterCode == jobOfferParameterModel.JobOfferParameterCode).Select(s => s.ParameterValue2).FirstOrDefault() : null,
                    ParameterValueEn = lastOffer != null ? lastOffer.JobOfferDetails.Where(p => p.JobOfferParameterCode == jobOfferParameterModel.JobOfferParameterCode).Select(s => s.ParameterValueEn).FirstOrDefault() : null
                });
            }

            foreach (JobOfferDetailModel param in jobOfferDetails)
            {
                // Spaces and the characters @ & ; ' and 2 are stripped from each parameter name to
                // form its placeholder key. For example "Basic Salary" gives "@Model.BasicSalary"
                // and "Allowance 2" gives "@Model.Allowance", because the digit 2 is removed as
                // well.
                string[] removedChars = { " ", "@", "&", ";", "'", "2" };
                foreach (string c in removedChars)
                {
                    param.ParameterName = param.ParameterName.Replace(c, string.Empty);
                }
                // A Money parameter is replaced with its amount and the currency name.
                // ParameterValue2 holds the currency code and must convert to
                // Int16, otherwise Convert throws and the whole body fails.
                if (param.ParameterType == (int)JobOfferParametersField.Money)
                {
                    // Example: value "5000" with ParameterValue2 "1" becomes "5000 " plus the name
                    // of currency 1. If no currency has that code, the text becomes "5000 " with
                    // nothing after it.
                    var currencyName = param.ParameterValue + " " + currenies.Where(p => p.CurrencyCode == Convert.ToInt16(param.ParameterValue2)).Select(p => p.Name).FirstOrDefault();
                    var replacementKey = "@Model." + param.ParameterName.Replace(" ", "");
                    text = text.Replace(replacementKey, currencyName);
                }
                // This if/else is separate from the Money check, so Money parameters also reach
                // the else branch; their key was already replaced above, so the second Replace
                // finds nothing left to change.
                if (param.ParameterType == (int)JobOfferParametersField.TextArabic)
                {
                    // The Arabic key ending in AR is replaced before the plain key. Done the other
                    // way round, replacing "@Model.Title" would also hit the start of
                    // "@Model.TitleAR" and leave a stray "AR" after the English value.
                    var replacementKeyAr = "@Model." + param.ParameterName.Replace(" ", "") + "AR";
                    text = text.Replace(replacementKeyAr, param.ParameterValue);
                    var replacementKeyEn = "@Model." + param.ParameterName.Replace(" ", "");
                    text = text.Replace(replacementKeyEn, param.ParameterValueEn);
                }
                else
                {
                    var replacementKey = "@Model." + param.ParameterName.Replace(" ", "");
                    text = text.Replace(replacementKey, param.ParameterValue);
                }
            }
            ForeignerUserRepository foreignerUserRepository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            ForeignerUserModel candidateNameAndEmail = foreignerUserRepository.GetForeignerById(model.ForeignerUserCode);

            RecruitJobModel recruitJobModel = _recruitJobService.GetById(model.RecruitJobCode, CurrentLanguage);

            PositionRepository positionRepository = new PositionRepository(ConnectionString, CurrentLanguage);
            // The job names in the email come from the recruit job's position record, in both
            // English and Arabic.
            PositionModel positionModel = positionRepository.GetById(recruitJobModel.PositionCode);

            SendOfferForCndidateFields sendOfferFields = new SendOfferForCndidateFields();
            sendOfferFields.CandidateName = candidateNameAndEmail.Name;
            sendOfferFields.CandidateNameAr = candidateNameAndEmail.Arabic_Name;
            sendOfferFields.RecruitmentJobNameEn = positionModel.Name;
            sendOfferFields.RecruitmentJobNameAr = positionModel.Arabic_Name;

            // RazorParse fills the remaining fields, namely the candidate's names and the position
            // names, after all the parameter placeholders have been replaced.
            text = text.RazorParse(sendOfferFields);

            return text;
        }
    }
}
