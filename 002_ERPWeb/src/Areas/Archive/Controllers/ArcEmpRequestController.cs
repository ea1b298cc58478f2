/*
 * Serves the employee request archive grid: Index returns the partial page, and
 * EmployeeRequest_Read takes the grid's paging into the archive API and returns one page with the
 * API's full count.
 */
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Archive;
using ERPWeb.Helper;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Archive.Controllers
{
    public class ArcEmpRequestController : BaseController
    {
        #region Properties

        private readonly IApiArchiveService _apiArchiveService;

        #endregion Properties

        public ArcEmpRequestController(IApiArchiveService apiArchiveService)
        {
            _apiArchiveService = apiArchiveService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return PartialView();
        }

        #region Actions

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> EmployeeRequest_Read([DataSourceRequest] DataSourceRequest request, ArcEmpRequestSearch search)
        {
            // The API does the paging, so only one page of requests comes back.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiArchiveService.GetArcEmpRequest(search);
            // A null API response becomes an empty paging result, so the grid gets an empty answer
            // instead of an error.
            var result = response.Response != null ? response.Response : new SSTArchitectureBase.Paging.PagingResult<ArcEmpRequestModel> { };
            return Json(ToDataSourceResultPaging(result, request), JsonRequestBehavior.AllowGet);
        }

        public DataSourceResult ToDataSourceResultPaging(SSTArchitectureBase.Paging.PagingResult<ArcEmpRequestModel> pagingResult, DataSourceRequest request)
        {
            if (pagingResult.Items == null)
                return new DataSourceResult();
            var items = pagingResult.Items.ToList();
            // Page is reset to 1 so Kendo does not skip the rows of the already-cut page again.
            request.Page = 1;
            var dataSourceResult = items.ToDataSourceResult(request);
            // Total is the API's full count, which the pager needs.
            dataSourceResult.Total = pagingResult.Count;
            return dataSourceResult;
        }

        #endregion 
    }


}
