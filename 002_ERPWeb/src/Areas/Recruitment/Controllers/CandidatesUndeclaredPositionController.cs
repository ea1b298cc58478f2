/*
 * Serves a page listing recruitment candidates by position and lets a user apply a candidate to a
 * job. Every action goes through the injected IApiRecruitmentService. Index renders the page.
 * UndeclaredPosition_Read turns grid paging plus a position filter into a search object and
 * returns the paged result as JSON. gridPosition_Read and Details make the same per-candidate API
 * call: the first returns a JSON list, the second a view. ApplyForJob posts a candidate and job
 * pair and turns any exception into a generic error JSON. The private helpers build mail
 * recipients from user codes and write an audit entry on a background thread.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Recruitment;
using Models.Recruitment.Resources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.Base;
using Models.Base.Resources;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class CandidatesUndeclaredPositionController : BaseController
    {
        /// <summary>
        /// The only route to recruitment data here; set once by the constructor and never replaced.
        /// </summary>
        private readonly IApiRecruitmentService _apiRecruitmentService;
        
        public CandidatesUndeclaredPositionController(IApiRecruitmentService apiRecruitmentService)
        {
            _apiRecruitmentService = apiRecruitmentService;
        }
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        { return View(); }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> UndeclaredPosition_Read([DataSourceRequest] DataSourceRequest request, string srchPositionCode)
        {
            // Grid paging is converted to the API's paging form so paging happens on the server
            // side; srchPositionCode is passed as bound, which is null when the request does not
            // supply it.
            var search = new CandidatesUndeclaredPositionSearch
            {
                PagingRequest = ConvertDataSourceRequestToPagingRequest(request),
                PositionCode = srchPositionCode

            };

            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<RecruitEmployeeModel>> response = await _apiRecruitmentService.CandidatesUndeclaredPosition(search);
            return GetJsonResultFromResponsePagingResult(response);
        }

        /// <summary>
        /// Same API call as Details, but the result is shaped as a JSON list for a grid instead of
        /// a view.
        /// </summary>
        public async Task<ActionResult> gridPosition_Read([Kendo.Mvc.UI.DataSourceRequest] DataSourceRequest request, int recruitEmployeeCode)
        {
            var response = await _apiRecruitmentService.GetAllRecruitEmployeeUndeclaredPosition(recruitEmployeeCode);
            return GetJsonResultFromResponseList(response);
        }

        public async Task<ActionResult> Details(int recruitEmployeeCode)
        {

            // Set before the API call so both the partial and the full view receive the candidate
            // code, whatever the response holds.
            ViewBag.RecruitEmployeeCode = recruitEmployeeCode;
            var response = await _apiRecruitmentService.GetAllRecruitEmployeeUndeclaredPosition(recruitEmployeeCode);
            // AJAX callers get a partial view and normal navigation gets the full page, both built
            // from the same response.
            if (Request.IsAjaxRequest()) return GetPartialViewFromResponse(response);
            return GetViewFromResponse(response);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ApplyForJob(int recruitEmployeeCode, int recruitJobCode)
        {
            try
            {
                // The search type only carries the two codes here; its other fields keep their
                // defaults.
                var search = new CandidatesUndeclaredPositionSearch
                {
                    RecruitJobCode = recruitJobCode,
                 RecruitEmployeeCode = recruitEmployeeCode
               };

               var response = await _apiRecruitmentService.ApplyForJobOfUndeclaredPosition(search);

                return GetJsonResultFromResponse(response, false);
            }
            catch (Exception ex)
            {
                // Any exception is logged in full, and the caller still gets JSON with Success
                // false and a generic message instead of an error page.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Apply For Job Error");
                return Json(new { Success = false, Error = ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Only entries that pass IsValidEmailAddress are turned into MailAddress objects, which
        /// keeps malformed addresses out of the MailAddress constructor; each user's Name becomes
        /// the display name.
        /// </summary>
        private List<MailAddress> GetToMailingList(List<int> lstForeignerUser)
        {
            ForeignerUserRepository repository = new ForeignerUserRepository(ConnectionString, CurrentLanguage);
            var lstUsers = repository.GetEmailForeignerUser(lstForeignerUser);
            return lstUsers.Where(p => IsValidEmailAddress(p.Email)).Select(user => new MailAddress(user.Email, user.Name)).ToList();
        }

        private void LogDataSave(ApplyForJobModel newEntity, int foreignerUserCode)
        {
            // The request, user code and connection strings are read on the request thread and
            // captured in locals, so the background thread does not touch the controller after the
            // action returns.
            var request = HttpContext.Request;
            var userCode = foreignerUserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            // A background thread keeps the audit write off the response path and does not hold
            // the process open at shutdown; OldEntity is null because the entry records an
            // addition.
            var thread = new Thread(t =>
            {
                var entity = new LoggingModel();
                entity.OldEntity = null;
                entity.NewEntity = newEntity;
                entity.Remarks = "Add Apply For Job ";
                entity.RemarksAr = "إضافة التقدم على الوظيفة ";
                entity.AuditType = AuditTypes.Save;

                LogAsync(request, userCode,
                    SystemMenus.ApplyForJob, new List<LoggingModel> { entity },
                    connectionString, loggingConnectionString);
            })
            { IsBackground = true };
            thread.Start();
        }
    }
}
