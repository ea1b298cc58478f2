/*
 * Serves the voting candidate page. Index checks menu permission and gives the view the months and
 * the voting setting. The read action returns the current user's candidate grid as a Kendo data
 * source result. Save stores a posted candidate list. When data auditing is on, Save snapshots the
 * user's stored candidates before writing. After a successful write it rereads them and hands both
 * lists to a background thread, which logs the old rows as deletions and the new rows as
 * creations.
 */
using System; 
using System.Collections.Generic; 
using System.Web.Mvc; 
using BLL.Common; 
using ERPWeb.Helper; 
using Kendo.Mvc.Extensions; 
using Kendo.Mvc.UI; 
using Models.Base; 
using Models.Base.Resources; 
using Models.Common; 
 
namespace ERPWeb.Controllers 
{ 
    public class VotingCandidateController :  BaseController
    { 
        #region Actions 
 
        [Audit] 
        public ActionResult Index() 
        { 
             if (!CheckAuthorization((int)SystemMenus.VotingCandidate)) return View(UnAuthorized); 
 
            ViewBag.Months = CommonHelper.GetMonths(); 
            var _repoVotingCandidate = new VotingCandidateRepository(ConnectionString, CurrentLanguage);
            ViewBag.VotingSetting = _repoVotingCandidate.CheckVotingSetting();
            return View();
        } 
 
        public ActionResult VotingCandidate_Read([DataSourceRequest] DataSourceRequest request, IdealEmployeeSearch searchModel) 
        { 
            var _repoVotingCandidate = new VotingCandidateRepository(ConnectionString, CurrentLanguage);
            // The search user is always overwritten with the signed-in user, so any value sent by
            // the client is ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
 
            return Json(_repoVotingCandidate.GetVotingCandidateDetails(searchModel).ToDataSourceResult(request), JsonRequestBehavior.AllowGet); 
        } 
 
 
        #endregion 
 
        [HttpPost] 
        [JsonFilter(Param = "votingCandidateLst", JsonDataType = typeof(List<VotingCandidateModel>))] 
        public ActionResult Save(List<VotingCandidateModel> votingCandidateLst) 
        { 
            // Saving is gated by a different menu permission than viewing the page.
            if (!CheckAuthorization((int)SystemMenus.OpenVotingCandidate)) 
                return View(UnAuthorized); 
            var _repo = new VotingCandidateRepository(ConnectionString, CurrentLanguage);
            List<VotingCandidateModel> oldLst = null;
            // The snapshot must be taken before AddRange, since afterwards the stored rows already
            // reflect the new list; when auditing is off it stays null and is never read.
            if (AppSettings.AuditingDataEnabled)
            {
                oldLst = _repo.GetVotingCandidatesByUser(CurrentUser.UserCode);
            }
            try
            {
                _repo.AddRange(votingCandidateLst, CurrentUser.UserCode);
 
                bool msgType;
                string message;
 
                // Only a positive OperationResult counts as success; zero or a negative value
                // returns SaveFailed and skips audit logging.
                if (_repo.OperationResult > 0) 
                { 
                    msgType = true; 
                    message = ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        LogDataSave(oldLst);
                    }
                } 
                else 
                { 
                    msgType = false; 
                    message = ValidationMessageRes.SaveFailed; 
                } 
                return Json(new { Msgtype = msgType, Message = message }); 
            } 
            catch (Exception ex) 
            { 
                // Any exception is written to the error log and the client gets only the general
                // error message.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Voting Candidate Error"); 
                return Json(new { Msgtype = false, Message = ValidationMessageRes.GeneralError }); 
            } 
        }

        /// <summary>
        /// Records the save as a full replacement: every earlier row becomes a Deleted entry and
        /// every current row becomes a Created entry, e.g. 2 old and 3 new candidates give 5 log
        /// entries.
        /// </summary>
        private void LogDataSave(List<VotingCandidateModel> oldEntityLst)
        {
            // User, request and connection strings are read here on the request thread, so the
            // background thread works only with these captured values.
            var userId = CurrentUser.UserCode;
            var req = HttpContext.Request;
            var connStr = ConnectionString;
            var loggingConnStr = LoggingConnectionString;

            var _repo = new VotingCandidateRepository(connStr, CurrentLanguage);
            // Rereading after the save captures what was actually stored rather than what was
            // posted.
            var newEntityLst = _repo.GetVotingCandidatesByUser(CurrentUser.UserCode);

            System.Threading.Thread thread = new System.Threading.Thread(t =>
            {
                var actionsList = new List<LoggingModel>();

                foreach (var oldEntity in oldEntityLst)
                {
                    actionsList.Add(new LoggingModel
                    {
                        OldEntity = oldEntity,
                        NewEntity = null,
                        Remarks = "Removing  Voting Candidate",
                        RemarksAr = "حذف التصويت للمرشح ",
                        AuditType = AuditTypes.Deleted
                    });
                }

                foreach (var newEntity in newEntityLst)
                {
                    actionsList.Add(new LoggingModel
                    {
                        OldEntity = null,
                        NewEntity = newEntity,
                        Remarks = "Save  Voting Candidate",
                        RemarksAr = "إضافة التصويت للمرشح ",
                        AuditType = AuditTypes.Created
                    });
                }

                LogAsync(req, userId, SystemMenus.VotingCandidate, actionsList, connStr, loggingConnStr);
            });

            // As a background thread it does not keep the process alive, and the response is not
            // delayed by logging.
            thread.IsBackground = true;
            thread.Start();
        }
    } 
} 
