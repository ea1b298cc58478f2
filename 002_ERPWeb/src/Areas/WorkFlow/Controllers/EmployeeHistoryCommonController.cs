/*
 * Serves an employee request-history grid: one action renders a partial view seeded with the
 * employee, request type and branch, and a second action answers the grid's Kendo data-source
 * reads. The read action writes the current user onto the search, looks up whether the request
 * type is API-backed, and then picks one data source by request type. A fixed set of numeric types
 * goes to type-specific signature repositories, vacation type 11 with a branch or any API-flagged
 * type goes to the workflow API service, and everything else goes to a general master repository.
 * Repository results pass through TempData under one key; API results are mapped straight into
 * EmployeeRequestHistoryModel. Every path returns the list as GET-allowed JSON after
 * ToDataSourceResult applies the grid's filtering, sorting and paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Depends on the base controller for CurrentUser, ConnectionString and CurrentLanguage, which
    /// every repository and branch below reads.
    /// </summary>
    public class EmployeeHistoryCommonController : WorkFlowBaseController
    {
        // GET: WorkFlow/EmployeeHistoryCommon
        private readonly IApiWorkFlowService appService;
        /// <summary>
        /// The injected service is only used by the two API branches of EmployeeHistory_Read;
        /// repository branches create their own repositories per call.
        /// </summary>
        public EmployeeHistoryCommonController(IApiWorkFlowService appService)
        {
            this.appService = appService;
        }

        /// <summary>
        /// Loads no history itself; it only puts the search context into ViewBag for the partial
        /// view, whose grid then calls EmployeeHistory_Read for data. branchId is 0 when the caller
        /// omits it.
        /// </summary>
        [Audit]
        public ActionResult EmployeeHistory(int id, int requestType, string employeeName, int branchId = 0)
        {
            ViewBag.EmployeeName = employeeName;
            ViewBag.RequestType = requestType;
            // The route id is exposed to the view as EmployeeCode, not as a separate id value.
            ViewBag.EmployeeCode = id;
            ViewBag.BranchId = branchId;
            return PartialView("~/Areas/WorkFlow/Views/Shared/_EmployeeHistory.cshtml");
        }

        /// <summary>
        /// Whatever the client sent in SrchUserId is replaced with the signed-in user's code before
        /// any branch runs. The request argument carries the grid's paging and sort state and is
        /// applied only at the end of each branch.
        /// </summary>
        public async Task<ActionResult> EmployeeHistory_Read([DataSourceRequest] DataSourceRequest request, HistorySearch searchHistoryModel, bool? isHistorySearch)
        {
            searchHistoryModel.SrchUserId = CurrentUser.UserCode;
            RequestTypeRepository repo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The lookup runs for every request type, even though only the generic API branch
            // further down reads isApi.
            var isApi = repo.GetById(searchHistoryModel.RequestType).IsApi;
            // The explicit type checks come before the isApi test, so a type listed in this chain
            // always uses its local repository even if its IsApi flag is set.
            if (searchHistoryModel.RequestType.Equals(21))
            {
                CompensationRequestForADayOfRestSignatureRepository rep = new CompensationRequestForADayOfRestSignatureRepository(ConnectionString, CurrentLanguage);
                // A user without an employee code is passed to the repository as 0.
                TempData["EmployeeRequestHistory"] = rep.GetCompensationRequestForADayOfRestByUserHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                // Peek reads the value back without marking it for removal, so the list stays in
                // TempData for a later request. The as-cast gives null if the stored value is not
                // a List<EmployeeRequestHistoryModel>.
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            //إذن عمل إضافى
            else if (searchHistoryModel.RequestType.Equals(3))
            {
                OverTimeRequestSignatureRepository rep = new OverTimeRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetOverTimeRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (searchHistoryModel.RequestType.Equals(6))
            {
                FingerPrintRequestSignatureRepository rep = new FingerPrintRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetFingerPrintRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (searchHistoryModel.RequestType.Equals(9))
            {
                LoanRequestSignatureRepository rep = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetLoanRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (searchHistoryModel.RequestType.Equals(13))
            {
                PenaltyRequestSignatureRepository rep = new PenaltyRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetPenaltyRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            //تغيير يوم راحة
            else if (searchHistoryModel.RequestType.Equals(18))
            {
                ChangeDayoffRequestSignatureRepository rep = new ChangeDayoffRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetChangeDayoffRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (searchHistoryModel.RequestType.Equals(10))
            {
                PromotionRequestSignatureRepository rep = new PromotionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetPromotionRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            //اذن تأخير او خروج صبيحة
            else if (searchHistoryModel.RequestType.Equals(2))
            {
                PermissionRequestSignatureRepository rep = new PermissionRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetPermissionRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

            else if (searchHistoryModel.RequestType.Equals(11) && searchHistoryModel.HistoryBranchId == null)
            {
                CombinedVacationsRequestSignatureRepository rep = new CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetVacationRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (searchHistoryModel.RequestType.Equals(4))
            {
                AirTicketRequestSignatureRepository rep = new AirTicketRequestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetAirTicketRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (searchHistoryModel.RequestType.Equals(22))
            {
                CompensationRequestFinalDayRestSignatureRepository rep = new CompensationRequestFinalDayRestSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetCompensationRequestFinalDayRestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (searchHistoryModel.RequestType.Equals(20))
            {
                OverTimeRequestFinalSignatureRepository rep = new OverTimeRequestFinalSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetOverTimeRequestRequestFinalDayRestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
                var listCompensationRequestHistory = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
                return Json(listCompensationRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (searchHistoryModel.RequestType.Equals(11) && searchHistoryModel.HistoryBranchId != null)
            {
                // Copies the history filters into the API search shape. A null result status
                // becomes 0 before the byte cast.
                var requestSearch = new RequestSearch
                {
                    FromRequestDate = searchHistoryModel.SrchHistoryFromDate,
                    ToRequestDate = searchHistoryModel.SrchHistoryToDate,
                    SrchEmployeeId = searchHistoryModel.HistoryEmployeeId,
                    SrchRequestType = searchHistoryModel.RequestType,
                    SrchUserId = searchHistoryModel.SrchUserId,
                    SrchRequestStatus = (byte)(searchHistoryModel.SrchHistoryResultStatus ?? 0),
                    SrchBranchId = searchHistoryModel.HistoryBranchId
                };
                // Calls the vacation-specific client search. Unlike the generic API branch, this
                // one does not set HeaderData first.
                var responseHistory = await appService.GetClientVacationSearchHistoryRequest(requestSearch);
                // Response items are projected lazily, and ToDataSourceResult enumerates them. A
                // missing FromDate or ToDate becomes DateTime.MinValue, and the approval name is
                // passed through exactly as the service returned it.
                var listRequestHistory = responseHistory.Response.Select(p => new EmployeeRequestHistoryModel
                {
                    EmployeeCode = p.EmployeeId,
                    RequestDate = p.AddDate,
                    FromDate = p.FromDate ?? DateTime.MinValue,
                    ToDate = p.ToDate ?? DateTime.MinValue,
                    DepartmentApproval = p.DepartmentApproval,
                    DepartmentApprovalName = p.DepartmentApprovalName
                });

                // Nothing from this branch is written to TempData, so a later Peek still sees the
                // last repository result.
                return Json(listRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else if (isApi)
            {
                // Sets the integration header from the request type before the search call, so the
                // outgoing request carries this type.
                appService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(searchHistoryModel.RequestType);
                var requestSearch = new RequestSearch
                {
                    FromRequestDate = searchHistoryModel.SrchHistoryFromDate,
                    ToRequestDate = searchHistoryModel.SrchHistoryToDate,
                    SrchEmployeeId = searchHistoryModel.HistoryEmployeeId,
                    SrchRequestType = searchHistoryModel.RequestType,
                    SrchUserId = searchHistoryModel.SrchUserId,
                    SrchRequestStatus = (byte)(searchHistoryModel.SrchHistoryResultStatus ?? 0),
                    SrchBranchId = searchHistoryModel.HistoryBranchId
                };
                // The search object is built the same way as in the vacation branch, but it is
                // sent through the generic history search.
                var responseHistory = await appService.GetSearchHistoryRequest(requestSearch);
                // RequestDate is taken with .Value, and FromDate and ToDate are not set, so they
                // keep their defaults. DepartmentApprovalName is built from the workflow status
                // name instead: Arabic gets RequestStatusName and every other language gets
                // RequestStatusNameEn.
                var listRequestHistory = responseHistory.Response.Select(p => new EmployeeRequestHistoryModel
                {
                    EmployeeCode = p.EmployeeCode,
                    RequestDate = p.RequestDate.Value,
                    DepartmentApproval = p.DepartmentApproval,
                    DepartmentApprovalName = CurrentLanguage == Languages.Arabic ? p.WfRequestStatus.RequestStatusName : p.WfRequestStatus.RequestStatusNameEn
                });

                return Json(listRequestHistory.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else
            {
                // Fallback for any type that matched none of the tests above and is not
                // API-backed. It only fills TempData and leaves the return to the shared lines
                // below.
                MasterRequestsSignatureRepository rep = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
                TempData["EmployeeRequestHistory"] = rep.GetRequestHistory(searchHistoryModel, CurrentUser.EmployeeCode ?? 0);
            }

            // Only the master-repository branch reaches this point; every other branch has already
            // returned. The list is read back through Peek, so it stays in TempData like the
            // per-type results.
            var listRequestHistoryLocal = TempData.Peek("EmployeeRequestHistory") as List<EmployeeRequestHistoryModel>;
            return Json(listRequestHistoryLocal.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
