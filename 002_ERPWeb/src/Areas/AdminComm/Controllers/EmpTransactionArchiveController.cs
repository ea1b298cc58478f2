/*
 * Lists a user's archived employee transactions in a Kendo grid and shows one transaction's
 * details. The index and details actions check privilege 2102. The grid read forces the search to
 * the current user and location before asking EmpTransactionRepository for a page of results.
 */
using BLL.AdminComm;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.Base;
using System.Web.Mvc;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class EmpTransactionArchiveController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(2102))
                return View(UnAuthorized);

            return View();
        }

        // Read
        public ActionResult EmpTransactionArchive_Read([DataSourceRequest] DataSourceRequest request, EmpTransactionSearch search)
        {
            // A request that binds no search fields still gets an empty search object, so it can
            // be scoped below.
            if (search == null)
            {
                search = new EmpTransactionSearch();
            }
            // Any user or location values sent by the client are overwritten, so results are
            // always limited to the signed-in user and their location.
            search.SrchUserCode = CurrentUser.UserCode;
            search.SrchLocationCode = CurrentUser.LocationCode;

            var repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetEmpArchievedTransactions(search , ConvertDataSourceRequestToPagingRequest(request));
            var dsResult = new DataSourceResult { Data = result.Items, Total = result.Count };
            return Json(dsResult, JsonRequestBehavior.AllowGet);
        }

        // Details
        public ActionResult Details(int id)
        {
            if (!CheckAuthorization(2102))
                return View(UnAuthorized);

            var repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetTransactionDetail(id);
            // An Ajax call gets the details as a partial view, while a direct request gets the
            // full page.
            if (Request.IsAjaxRequest())
                return PartialView(result);
            else
                return View(result);
        }

    }
}
