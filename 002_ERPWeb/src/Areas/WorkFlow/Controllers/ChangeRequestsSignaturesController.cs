/*
 * Serves the screen where workflow request signatures are viewed and reassigned. Index fills
 * ViewBag lookup lists for the filters, ChangeRequestsSignatures_Read feeds the grid, and
 * GetRequestTypeGridView picks a partial view for the chosen request type. SaveRequetsSignatures
 * and ChangeRequestToPending both split the posted signatures by request type and save each group
 * through one repository instance, reading its OperationResult after every save. When auditing is
 * enabled, the rows are read before saving, and LogData rereads them on a background thread so
 * that old and new values are logged in pairs.
 */
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.Common;
using Models.Common;
using Models.Base;
using System.Threading;
using System.Web;
using Models.Base.Resources;
using Models.Logging;
using BLL.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ChangeRequestsSignaturesController : WorkFlowBaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Every action except GetRequestTypeGridView checks a SystemTasks permission first and
            // returns the view named by UnAuthorized when the check fails.
            if (!CheckAuthorization((int)SystemTasks.ChangeRequestsSignatures))
                return View(UnAuthorized);

            // These three lists are the filter sources for the page; GetRequestTypeGridView loads
            // the same three lists again for its partial views.
            RequestTypeRepository RequestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RequestTypes = RequestTypeRepo.GetAllActiveTypes();

            DepartmentRepository dptRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            ViewBag.Departments = dptRepo.GetAllDepartments();

            LookupRepository lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.GeneralTypes = lookupRepo.GetGeneralTypes();
            return View();
        }
        public ActionResult ChangeRequestsSignatures_Read([DataSourceRequest] DataSourceRequest request, int srchRequestTypeCode, int? srchTurn, int? srchUserCode, int? srchEmployeeCode, string srchDepartmentCode, int? srchGeneralTypeCode)
        {
            if (!CheckAuthorization((int)SystemTasks.ChangeRequestsSignatures))
                return View(UnAuthorized);
            ChangeRequestsSignaturesRepository repo = new ChangeRequestsSignaturesRepository(ConnectionString, CurrentLanguage);
            List<ChangeRequestsSignaturesModel> changeRequestsSignatures = new List<ChangeRequestsSignaturesModel>();
            // Without both a turn and a user code the repository is never queried, and the grid
            // gets an empty result instead of every signature.
            if (srchTurn == null || srchUserCode == null)
                return Json(changeRequestsSignatures.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // Any remaining filters may be null and are passed through unchanged; Kendo then pages
            // and sorts the returned list in memory.
            changeRequestsSignatures = repo.GetRequestSignatures(srchRequestTypeCode, srchTurn, srchUserCode, srchEmployeeCode, srchDepartmentCode, srchGeneralTypeCode);
            return Json(changeRequestsSignatures.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [JsonFilter(Param = "lstRequestsSignatures", JsonDataType = typeof(List<ChangeRequestsSignaturesModel>))]
        public ActionResult SaveRequetsSignatures(int delegatedUserCode, List<ChangeRequestsSignaturesModel> lstRequestsSignatures)
        {
            // Saving needs ReplaceRequestSignatures, a different permission from the one that
            // guards reading and ChangeRequestToPending.
            if (!(CheckAuthorization((int)SystemTasks.ReplaceRequestSignatures)))
                return View(UnAuthorized);
            try
            {
                // The timestamp is computed once, so every request-type group saved in this call
                // gets the same date.
                var systemDate = GetClientDateTime(DateTime.UtcNow);
                ChangeRequestsSignaturesRepository repo = new ChangeRequestsSignaturesRepository(ConnectionString, CurrentLanguage);
                List<IAuditModel> oldSignatures = new List<IAuditModel>();
                // Each distinct request type gets its own save call. For example, posted rows with
                // types 3, 3 and 5 make two passes: the first saves two rows and the second saves
                // one.
                List<int> requestTypeCodes = lstRequestsSignatures.Select(p => p.RequestTypeCode).Distinct().ToList();
                // saved and msg are overwritten on every pass, so the response reflects only the
                // last group. An empty list means no passes, which returns isSuccess false with a
                // null message.
                var saved = false;
                string msg = null;
                foreach (int requestTypecode in requestTypeCodes)
                {
                    List<ChangeRequestsSignaturesModel> _lstRequestsSignatures = new List<ChangeRequestsSignaturesModel>();
                    _lstRequestsSignatures.AddRange(lstRequestsSignatures.Where(p => p.RequestTypeCode == requestTypecode));
                    List<long> requestSignatureIdz = lstRequestsSignatures.Where(p => p.RequestTypeCode == requestTypecode).Select(p => p.RequestSignatureCode).ToList();
                    // The old snapshot must be taken before SaveRequestSignatures runs. If it were
                    // taken afterwards, it would already hold the new values.
                    if (AppSettings.AuditingDataEnabled)
                        oldSignatures = repo.GetRequestSignaturesForLog(requestTypecode, requestSignatureIdz);
                    repo.SaveRequestSignatures(_lstRequestsSignatures, requestTypecode, delegatedUserCode, CurrentUser.UserCode, systemDate);
                    // OperationResult is read from the shared repository right after its own save,
                    // because the next pass overwrites it.
                    saved = repo.OperationResult > 0;
                    msg = saved ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                    if (saved && AppSettings.AuditingDataEnabled)
                    {
                        // Auditing runs only for groups that saved successfully; it starts a
                        // thread and returns at once, so the response does not wait for the log.
                        LogData(requestTypecode, requestSignatureIdz, oldSignatures);
                    }
                }
                return Json(new { isSuccess = saved, message = msg });
            }
            catch (Exception ex)
            {
                // Any exception, including a null posted list failing in Select, is logged here
                // and then falls through to the generic error response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Requets Signatures Error");
            }
            return Json(new { isSuccess = false, message = ValidationMessageRes.GeneralError });
        }

        private void LogData(int requestTypeCode, List<long> requestSignaturesIdz, List<IAuditModel> oldSignatures)
        {
            // The request, user code and connection strings are copied into locals here, so the
            // thread works from values taken while the request is still being handled.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connString = ConnectionString;
            string loggingConnString = LoggingConnectionString;
            Thread thread = new Thread(delegate (object t)
            {
                ChangeRequestsSignaturesRepository repo = new ChangeRequestsSignaturesRepository(connString, CurrentLanguage);
                // The same IDs are read again after the save to get the new state; this read
                // happens on the background thread.
                List<IAuditModel> newSignatures = repo.GetRequestSignaturesForLog(requestTypeCode, requestSignaturesIdz);
                List<LoggingModel> logList = new List<LoggingModel>();
                // Old and new entries are paired by index. This relies on both reads returning
                // rows in the same order, and oldSignatures must have at least as many entries as
                // newSignatures.
                for (int i = 0; i < newSignatures.Count; i++)
                {
                    logList.Add(new LoggingModel
                    {
                        Remarks = "Change request signature",
                        RemarksAr = "تغيير اعتماد الطلب",
                        AuditType = AuditTypes.ChangeRequestSignature,
                        OldEntity = oldSignatures[i],
                        NewEntity = newSignatures[i],
                    });
                }
                // All pairs for one request type go out in a single LogAsync call, tagged with the
                // SignatureManagement menu.
                LogAsync(request, userCode, SystemMenus.SignatureManagement, logList, connString, loggingConnString);
            });
            // As a background thread it will not keep the process alive if the application shuts
            // down before logging finishes.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns only a partial view; the posted request type decides which grid layout is
        /// rendered.
        /// </summary>
        [HttpPost]
        public ActionResult GetRequestTypeGridView(int? srchRequestTypeCode)
        {
            RequestTypeRepository RequestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            ViewBag.RequestTypes = RequestTypeRepo.GetAllActiveTypes();

            DepartmentRepository dptRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            ViewBag.Departments = dptRepo.GetAllDepartments();
            LookupRepository lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.GeneralTypes = lookupRepo.GetGeneralTypes();
            // With no type selected, the generic _AllTypes view is shown.
            if (srchRequestTypeCode == null)
                return PartialView("_AllTypes");

            string view = null;
            // Each RequestType maps to its own partial view. Codes with no case fall to the
            // default and also get _AllTypes.
            switch (srchRequestTypeCode)
            {
                case (int)RequestType.PermissionRequest:
                    view = "_PermissionRequest";
                    break;
                case (int)RequestType.OverTimeRequest:
                    view = "_OverTimeRequest";
                    break;
                case (int)RequestType.AirTicketRequest:
                    view = "_AirTicketRequest";
                    break;
                case (int)RequestType.FingerPrintRequest:
                    view = "_FingerPrintRequest";
                    break;
                case (int)RequestType.ResignationRequest:
                    view = "_ResignationRequest";
                    break;
                case (int)RequestType.CasualRequest:
                    view = "_CasualRequest";
                    break;
                case (int)RequestType.LoanRequest:
                    view = "_LoanRequest";
                    break;
                case (int)RequestType.PromotionRequest:
                    view = "_PromotionRequest";
                    break;
                case (int)RequestType.MaintenanceRequest:
                    view = "_MaintenanceRequest";
                    break;
                case (int)RequestType.CombinedVacationsRequest:
                    view = "_CombinedVacationRequest";
                    break;
                case (int)RequestType.PenaltyRequest:
                    view = "_PenaltyRequest";
                    break;
                case (int)RequestType.NewEmployeesRequest:
                    view = "_NewEmployeesRequest";
                    break;
                case (int)RequestType.Bonuses:
                    view = "_BonusRequest";
                    break;
                case (int)RequestType.VehicleRequest:
                    view = "_VehicleRequest";
                    break;
                case (int)RequestType.GeneralRequest:
                    view = "_GeneralRequest";
                    break;
                case (int)RequestType.OvertimeRequestFinal:
                    view = "_OverTimeRequestFinal";
                    break;
                case (int)RequestType.CompensationRequestForADayOfRest:
                // Both compensation request types share one view.
                case (int)RequestType.CompensationRequestFinalDayRest:
                    view = "_CompensationRequestForADayOff";
                    break;
                case (int)RequestType.NewJobRequest:
                    view = "_NewJobRequest";
                    break;
                case (int)RequestType.MonthlyEffectsRequest:
                    view = "_MonthlyEffectsRequest";
                    break;
                case (int)RequestType.StoreRequest:
                    view = "_StoreRequest";
                    break;
                case (int)RequestType.ResidenceRequest:
                    view = "_ResidenceRequest";
                    break;
                case (int)RequestType.FinancialPaymentRequest:
                    view = "_FinancialPaymentRequest";
                    break;
                case (int)RequestType.FinancialPaymentHr:
                    view = "_FinancialPaymentHrRequest";
                    break;
                default:
                    view = "_AllTypes";
                    break;

            }
            return PartialView(view);
        }

        /// <summary>
        /// Takes the same posted shape as SaveRequetsSignatures and follows the same per-type
        /// grouping, snapshot and audit steps.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstRequestsSignatures", JsonDataType = typeof(List<ChangeRequestsSignaturesModel>))]
        public ActionResult ChangeRequestToPending(List<ChangeRequestsSignaturesModel> lstRequestsSignatures)
        {
            // This action is guarded by the read permission, ChangeRequestsSignatures, not by
            // ReplaceRequestSignatures.
            if (!CheckAuthorization((int)SystemTasks.ChangeRequestsSignatures))
                return View(UnAuthorized);
            try
            {
                var systemDate = GetClientDateTime(DateTime.UtcNow);
                ChangeRequestsSignaturesRepository repo = new ChangeRequestsSignaturesRepository(ConnectionString, CurrentLanguage);
                List<IAuditModel> oldSignatures = new List<IAuditModel>();
                List<int> requestTypeCodes = lstRequestsSignatures.Select(p => p.RequestTypeCode).Distinct().ToList();
                var saved = false;
                string msg = null;
                foreach (int requestTypecode in requestTypeCodes)
                {
                    List<ChangeRequestsSignaturesModel> _lstRequestsSignatures = new List<ChangeRequestsSignaturesModel>();
                    _lstRequestsSignatures.AddRange(lstRequestsSignatures.Where(p => p.RequestTypeCode == requestTypecode));
                    List<long> requestSignatureIdz = lstRequestsSignatures.Where(p => p.RequestTypeCode == requestTypecode).Select(p => p.RequestSignatureCode).ToList();
                    if (AppSettings.AuditingDataEnabled)
                        oldSignatures = repo.GetRequestSignaturesForLog(requestTypecode, requestSignatureIdz);
                    // This is the only difference from SaveRequetsSignatures: 0 is passed where
                    // that method passes the delegated user code.
                    repo.SaveRequestSignatures(_lstRequestsSignatures, requestTypecode, 0, CurrentUser.UserCode, systemDate);
                    saved = repo.OperationResult > 0;
                    msg = saved ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                    if (saved && AppSettings.AuditingDataEnabled)
                    {
                        LogData(requestTypecode, requestSignatureIdz, oldSignatures);
                    }
                }
                // As in SaveRequetsSignatures, the result and message come from the last
                // request-type group processed.
                return Json(new { isSuccess = saved, message = msg });
            }
            catch (Exception ex)
            {
                // The log entry uses the same category and label as the save action, so the two
                // actions' failures cannot be told apart by label alone.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Requets Signatures Error");
            }
            return Json(new { isSuccess = false, message = ValidationMessageRes.GeneralError });
        }
    }
}
