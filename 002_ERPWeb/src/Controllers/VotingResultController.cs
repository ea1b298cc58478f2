/*
 * Serves the voting result page: Index checks the view-result permission and passes the months to
 * the view, and the read action returns voting result rows for the current user as a Kendo data
 * source result.
 */
using System;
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
    public class VotingResultController : BaseController
    {
        #region Actions

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)SystemMenus.ViewResult)) return View(UnAuthorized);

            ViewBag.Months = CommonHelper.GetMonths();
            return View();
        }

        public ActionResult VotingResult_Read([DataSourceRequest] DataSourceRequest request, IdealEmployeeSearch searchModel)
        {
            var _repoVotingCandidate = new VotingCandidateRepository(ConnectionString, CurrentLanguage);
            // The user filter always comes from the signed-in user, never from the request.
            searchModel.SrchUserId = CurrentUser.UserCode;

            return Json(_repoVotingCandidate.GetVotingResultDetails(searchModel).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
