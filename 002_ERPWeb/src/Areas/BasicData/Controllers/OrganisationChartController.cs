/*
 * Builds the data for an organisation chart view and for a lazily expanded organisation-structure
 * tree, both returned as JSON from the basic-data API service. The chart action fetches one
 * structure's nodes for a group and makes sure one node has ParentId 0 so the chart has a root. It
 * then projects each node into a display model with language-dependent labels, default colours and
 * an employee image path. The tree action loads all structures or a group's structures and returns
 * only the children of the requested node. Each child is flagged with whether it has children of
 * its own.
 */
#region Using

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.BasicData;

#endregion

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class OrganisationChartController : BaseController
    {
        #region Init
        private readonly IApiBasicDataService _apiBasicDataService;

        public OrganisationChartController(IApiBasicDataService apiBasicDataService)
        {
            _apiBasicDataService = apiBasicDataService;
            // The controller is built per request, so this marks the chart page as the current
            // menu entry in the session for every action below.
            System.Web.HttpContext.Current.Session["CurrentMenuCode"] = ((int)CommonPages.OrganisationChart).ToString();
        }
        #endregion

        public ActionResult Index()
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.OrganisationChartView))
                return View(UnAuthorized);
            return View();
        }

        /// <summary>
        /// The JSON result is cached for 60 seconds, so chart edits can take up to a minute to
        /// appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetOrganisationChart(int organizationStructureId, int? groupId)
        {
            // Without a structure id and a group there is nothing to chart, so an empty list is
            // returned and the API is not called.
            if (organizationStructureId == 0 || !groupId.HasValue)
                return Json(new List<OrganizationStructureModel>(), JsonRequestBehavior.AllowGet);

            var response = await _apiBasicDataService.GetOrganizationStructureChart(organizationStructureId, groupId);

            if (organizationStructureId != 0)
            {
                // if no categories belong to current group then fill first node with parent pointer with 0 manually
                var firstNodes = response.Response.Where(p => p.OrganizationStructureId == organizationStructureId && p.ParentId == 0).Any();
                if (!firstNodes)
                {
                    // The first node of the requested structure in API order becomes the root,
                    // e.g. nodes with ParentIds 7 and 9 and none with 0 make the first one,
                    // ParentId 7, the root.
                    var firstNode = response.Response.Where(p => p.OrganizationStructureId == organizationStructureId).FirstOrDefault();
                    if (firstNode != null)
                    {
                        firstNode.ParentId = 0;
                    }
                }
            }

            var organizationStructureList = response.Response.Select(p => new OrganizationStructureModel
            {
                OrganizationStructureId = p.OrganizationStructureId.GetValueOrDefault(),
                OrganizationStructureName = p.ViewInOrgChart == 0
                    ? ((CurrentLanguage == Languages.Arabic) ? p.Arabic_Name : p.Name)
                    : ((CurrentLanguage == Languages.Arabic) ? p.Arabic_Nickname : p.Nickname),
                Nickname = ((CurrentLanguage == Languages.Arabic) ? p.Arabic_Nickname : p.Nickname),
                ParentId = p.ParentId,
                Arabic_Nickname = p.Arabic_Nickname,
                UserImagePass = (Url.Content(CommonHelper.SelectedBranch.BranchFolder + @"/EmployeesImage/" + p.EmployeeCode + "/0.png")) ?? Url.Content("~/Content/anymnousImage.png"),
                CategoryFontColor = p.CategoryFontColor ?? "Black",
                CategoryBackgroundColor = p.CategoryBackgroundColor ?? "#ddf3f5",
                EmployeeName = (CurrentLanguage == Languages.Arabic) ? p.EmployeNameAr : p.EmployeeName,
                CategoryFontSize = p.CategoryFontSize,
                ViewInOrgChart = p.ViewInOrgChart,
                Position = (CurrentLanguage == Languages.Arabic) ? p.PositionNameAr : p.PositionName,
                Section = (CurrentLanguage == Languages.Arabic) ? p.SectionNameAr : p.SectionName,
                HiringDate = p.HiringDate.ToString().Split('T')[0]
            }).ToList();

            return Json(organizationStructureList, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Serves a Kendo TreeView that loads one level at a time: id is the node being expanded,
        /// and groupId picks a group's structures instead of all of them.
        /// </summary>
        public async Task<ActionResult> OrganizationStructure_Read([DataSourceRequest] DataSourceRequest request, int? id, int? groupId)
        {
            var organizationStructureList = new List<OrganizationStructureModel>();
            if (groupId != null)
            {
                var response = await _apiBasicDataService.GetOrganizationStructureWithGroups(groupId.GetValueOrDefault());
                organizationStructureList.AddRange(response.Response);
            }
            else
            {
                var getAllOrganizationStructure = await _apiBasicDataService.GetOrganizationStructure();
                if (getAllOrganizationStructure.Response != null)
                    organizationStructureList.AddRange(getAllOrganizationStructure.Response);
            }

            // The first request for the top level carries no id, and top-level nodes have ParentId
            // 0.
            if (!id.HasValue)
                id = 0;

            var lstResult = organizationStructureList
                      .Where(p => p.ParentId == id).Select(tree => new TreeViewFolderModel
                      {
                          CreationDate = tree.Audit.CreationDate,
                          CreationDateHijri = tree.Audit.CreationDateHijri,
                          ModificationDate = tree.Audit.ModificationDate != null ? tree.Audit.ModificationDate : tree.Audit.CreationDate,
                          FolderName = CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name,
                          ModificationDateHijri = tree.Audit.ModificationDateHijri,
                          ParentID = tree.ParentId,
                          id = tree.OrganizationStructureId,
                          hasChildren = organizationStructureList.Any(x => x.ParentId == tree.OrganizationStructureId),
                          imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                          expanded = tree.ParentId == 0 ? true : false
                      }).ToList();
            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }
    }
}
