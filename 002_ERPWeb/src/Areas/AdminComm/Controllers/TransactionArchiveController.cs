/*
 * Serves the archived-transactions search page and the paged data for its Kendo grid. Index checks
 * the privilege and that the user has authorities, then renders the view with the incoming search.
 * TransactionArchive_Read stamps the user's authority codes, location and the application's AC
 * mode onto the search. It then sends the search and a converted paging request to the repository
 * and wraps the returned page and total count for the grid.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using ERPWeb.Models;
using System.Web.Mvc;
using AutoMapper;
using System;
using System.Linq;
using System.Web;
using System.Data;
using static BLL.Base.LogInterface;

using Models.Attendance;
using Models.AdminComm;
using BLL.AdminComm;
using ERPWeb.Controllers;
using Models.Common;
using Models.SSTWebClients;
using Models.Logging;
using Models.WorkFlow;
using Models.Base;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class TransactionArchiveController : BaseController
    {
        #region Index
        [Audit]
        public ActionResult Index(TransactionSearch search)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionArchive))
            {
                return View(UnAuthorized);
            }

            // A user with no authority list gets a message view instead of the search page.
            if (CurrentUser.UserAuthorities == null)
            {
                return View("_ShowMessage", new WindowMessage { Message = global::Models.Base.Resources.ValidationMessageRes.MsgUserAuthorityUndefined });
            }

            return View(search);
        }
        #endregion
        #region TransactionArchive Read
        public ActionResult TransactionArchive_Read([DataSourceRequest] DataSourceRequest request, TransactionSearch search)
        {
            // Model binding can leave the search null. A fresh one means no client-side filters
            // are applied.
            if (search == null)
            {
                search = new TransactionSearch();
            }

            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionArchive))
            {
                return View(UnAuthorized);
            }

            // These three values overwrite whatever the client sent, so authority scope, location
            // and mode always come from the server side. Each code is wrapped as int? to match the
            // search property.
            search.MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => new int?(p.AuthorityCode));
            search.LocationCode = CurrentUser.LocationCode;
            search.SrchACMode = AppSettings.ACMode;
            var repo = new TransactionRepository(ConnectionString, CurrentLanguage);
            // The repository does the paging itself. Count is the full match count rather than the
            // page size, which lets the grid show correct page numbers.
            var response = repo.GetArchivedTransactions(search, ConvertDataSourceRequestToPagingRequest(request));
            var ds = new DataSourceResult
            {
                Data = response.Items,
                Total = response.Count
            };
            return Json(ds, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
