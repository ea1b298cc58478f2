/*
 * Serves the organization structure tree screen through the basic-data API service: it renders the
 * index page, feeds a tree view one level of nodes at a time, loads and saves the node edit form,
 * moves nodes to a new parent and deletes them. Each API call returns a wrapper whose IsSucceded
 * flag and Message decide between a JSON success object and a localized failure message. Tree
 * expansion state lives in the application cache under a per-node key; SaveTreeViewState writes it
 * and OrganizationStructure_Read reads it back to mark nodes expanded. Actions that change data
 * check menu permissions first and stamp audit fields with the client's local time and the current
 * user.
 */
using BLL.Base;
using BLL.Personal;
using Kendo.Mvc.UI;
using Models.BasicData;
using Models.BasicData.Resources;
using Models.Base;
using Models.Base.Resources;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Personal;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class OrganizationStructureController : BaseController
    {
        readonly IApiBasicDataService _apiBasicDataService;

        public OrganizationStructureController(IApiBasicDataService apiBasicDataService)
        {
            _apiBasicDataService = apiBasicDataService;
            // The menu code is stored in session when the controller is built, so every action of
            // this controller runs with it set; the static System.Web.HttpContext.Current is used
            // because the controller's own HttpContext property is not yet set inside an MVC
            // constructor.
            System.Web.HttpContext.Current.Session["CurrentMenuCode"] = ((int)UserMenus.OrganizationStructure).ToString();
        }
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)UserMenus.OrganizationStructure_Index))
                return View(UnAuthorized);
            // The index page starts with the data panel hidden and adding allowed; the form is
            // loaded later through the GET Save action.
            ViewBag.ShowDataDiv = false;
            ViewBag.AddOrganizationStructure = true;
            return View();
        }

        /// <summary>
        /// Moves a node under a new parent by reloading the full node, changing only its parent and
        /// audit fields, and sending it back, so the other stored values are resent unchanged.
        /// </summary>
        public async Task<ActionResult> ChangeFolderParent(int organizationStructureId, int newParentCode)
        {
            if (!CheckAuthorization((int)UserMenus.OrganizationStructure_Edit))
                return View(UnAuthorized);
            // A node cannot be its own parent; for example, moving node 5 under parent 5 is
            // rejected before any API call.
            if (organizationStructureId == newParentCode)
                return Json(new { status = false, message = OrganizationStructureRes.MsgParentProblem }, JsonRequestBehavior.AllowGet);

            // The client time is read once so the Gregorian and Hijri modification dates describe
            // the same moment.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            WebApiResponse<OrganizationStructureModel> responseOrganization = await
                _apiBasicDataService.GetOrganizationStructure(organizationStructureId);
            if (!responseOrganization.IsSucceded)
                return ResponseFailedMessage<OrganizationStructureRes>(responseOrganization.Message, responseOrganization.StatusCode);
            OrganizationStructureModel model = responseOrganization.Response;
            model.Audit.ModificationDate = clientDateTime;
            model.Audit.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            model.Audit.ModifiedBy = CurrentUser.UserCode;
            model.ParentId = newParentCode;
            WebApiResponse<OrganizationStructureModel> response = await _apiBasicDataService
                .EditOrganizationStructure(model, organizationStructureId);
            if (!response.IsSucceded)
            {
                // When the API reports a code clash under the new parent, the node takes the next
                // free code for that parent and the edit is retried once; a failure on either step
                // ends the request with its localized message.
                if (response.Message == "OrganizationStructureCodeExist")
                {
                    WebApiResponse<int> responseNextCode = await _apiBasicDataService.GetNextCodeByParent(newParentCode);
                    if (!responseNextCode.IsSucceded)
                        return Json(new { status = false, message = ResourceMessage<OrganizationStructureRes>(responseNextCode.Message) }, JsonRequestBehavior.AllowGet);
                    model.OrganizationStructureCode = responseNextCode.Response;
                    WebApiResponse<OrganizationStructureModel> responseEdit = await _apiBasicDataService.EditOrganizationStructure(model, organizationStructureId);
                    if (!responseEdit.IsSucceded)
                        return Json(new { status = false, message = ResourceMessage<OrganizationStructureRes>(responseEdit.Message) }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new
                    {
                        status = false,
                        message = ResourceMessage<OrganizationStructureRes>(response.Message)
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            // Reached both after a first-try success and after a successful retry with the new
            // code.
            return Json(new { status = true, message = ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Records whether a tree node is expanded, and only its presence in the cache matters to
        /// OrganizationStructure_Read. For id 7 with isExpand true, key "Organization7" holds [7]
        /// for one day; collapsing empties the list, so the entry is removed and not written again.
        /// </summary>
        public ActionResult SaveTreeViewState(int id, bool isExpand)
        {
            var key = string.Format("Organization{0}", id);
            var expandedList = HttpContext.Cache.Get(key) as List<int> ?? new List<int>();
            if (isExpand)
            {
                if (!expandedList.Contains(id))
                {
                    expandedList.Add(id);
                }
            }
            else
            {
                if (expandedList.Contains(id))
                {
                    expandedList.Remove(id);
                }
            }
            // Removing and then inserting replaces the entry and restarts its absolute one-day
            // expiry on each expand.
            HttpContext.Cache.Remove(key);
            if (expandedList.Count > 0)
                HttpContext.Cache.Insert(key, expandedList, null, DateTime.UtcNow.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);

            return Json(new { status = true }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the whole flat list from the API on every call and returns only the children of
        /// the requested node, which suits a tree view that loads each level when it is opened.
        /// </summary>
        public async Task<ActionResult> OrganizationStructure_Read([DataSourceRequest] DataSourceRequest request, int? id, int? sortFoldersBy)
        {
            WebApiResponse<IList<OrganizationStructureModel>> response = await _apiBasicDataService.GetOrganizationStructure();
            var lstResult = new List<TreeViewFolderModel>();
            // A null payload yields an empty array instead of an error, so the tree just shows no
            // nodes.
            if (response.Response == null)
                return Json(lstResult, JsonRequestBehavior.AllowGet);
            // A request without an id asks for the top level, whose nodes carry ParentId 0.
            if (id is null)
                id = 0;
            // hasChildren is found by scanning the full list for any node whose parent is this
            // one, so leaves show no expand arrow. Modification date falls back to creation date,
            // which gives never-edited nodes a value when sorting by date, and the folder name
            // follows the current UI language.
            lstResult = response.Response.Where(p => p.ParentId == id).Select(tree => new TreeViewFolderModel
            {
                CreationDate = tree.Audit.CreationDate,
                CreationDateHijri = tree.Audit.CreationDateHijri,
                ModificationDate = tree.Audit.ModificationDate ?? tree.Audit.CreationDate,
                FolderName = CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name,
                ModificationDateHijri = tree.Audit.ModificationDateHijri,
                ParentID = tree.ParentId,
                id = tree.OrganizationStructureId,
                hasChildren = response.Response.Any(x => x.ParentId == tree.OrganizationStructureId),
                imageUrl = this.Url.Content("~/Content/treeview/TreeIcon.png"),
                expanded = (HttpContext.Cache.Get(string.Format("Organization{0}", tree.OrganizationStructureId)) != null),
            }).ToList();


            // Sort codes 1 and 2 order by name ascending or descending, and 3 and 4 do the same by
            // modification date; any other value keeps the API's order.
            if (sortFoldersBy.HasValue)
            {
                switch (sortFoldersBy)
                {
                    case 1:
                        lstResult = lstResult.OrderBy(p => p.FolderName).ToList();
                        break;
                    case 2:
                        lstResult = lstResult.OrderByDescending(p => p.FolderName).ToList();
                        break;
                    case 3:
                        lstResult = lstResult.OrderBy(p => p.ModificationDate).ToList();
                        break;
                    case 4:
                        lstResult = lstResult.OrderByDescending(p => p.ModificationDate).ToList();
                        break;
                }
            }
            // Top-level nodes are always sent expanded, whatever the cache holds.
            foreach (var item in lstResult)
            {
                if (item.ParentID == 0)
                    item.expanded = true;
            }
            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Builds the partial edit form: with an id it loads that node for editing, and without one
        /// it prepares a new child under parentId.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> Save(int? id, int? parentId)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // Groups are copied into new models with only their code and names, and a null group
            // code becomes 0.
            WebApiResponse<IList<OrganizationGroupModel>> OrganizationGroupData = await _apiBasicDataService.GetOrganizationGroup();
            ViewBag.OrganizationGroupData = OrganizationGroupData.Response.Select(p => new OrganizationGroupModel()
            {
                OrganizationGroupCode = p.OrganizationGroupCode.GetValueOrDefault(),
                Arabic_Name = p.Arabic_Name,
                Name = p.Name
            }).ToList();

            // The manager list comes from a repository on ConnectionString rather than from the
            // API service, filtered by the current country.
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employees = employeeRepository.GetEmployeesByLocation(CurrentCountry: CurrentCountry);
            ViewBag.Managers = employees;


            OrganizationStructureModel model;
            if (id.HasValue)
            {
                WebApiResponse<OrganizationStructureModel> response =
                await _apiBasicDataService.GetOrganizationStructure(id.GetValueOrDefault());
                if (!response.IsSucceded)
                    return ResponseFailedMessage<OrganizationStructureRes>(response.Message, response.StatusCode);
                // The node's existing group and manager rows are passed separately for the form's
                // grid.
                ViewBag.OrganizationStructureAndGroups = response.Response.OrganizationStructureAndGroups;
                model = response.Response;
                // The modification audit is stamped when the form loads, so the posted model
                // carries these values back on save.
                model.Audit.ModificationDate = clientDateTime;
                model.Audit.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.Audit.ModifiedBy = CurrentUser.UserCode;
                // parentId 0 marks a root node, and the view is told to hide parts of the form for
                // it.
                if (parentId == 0)
                    ViewBag.HideForNodeBase = true;

                ViewBag.AddOrganizationStructure = true;
            }

            else
            {
                model = new OrganizationStructureModel
                {
                    Audit =
                    {
                        CreationDate = clientDateTime,
                        CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                        CreatedBy = CurrentUser.UserCode
                    }
                  
                };
                // The API derives the new node's category from its parent; only the failure
                // message "ValidateOrganizationStructureAdd" marks adding as not allowed, and any
                // other outcome leaves adding allowed.
                WebApiResponse<int> nextCategoryCode =
                await _apiBasicDataService.GetCategoryToNextStructure(parentId.GetValueOrDefault());
                if (!nextCategoryCode.IsSucceded && nextCategoryCode.Message == "ValidateOrganizationStructureAdd")
                {
                    ViewBag.AddOrganizationStructure = false;
                }
                else
                {
                    ViewBag.AddOrganizationStructure = true;
                }
                model.ParentId = parentId.GetValueOrDefault();
                model.OrganizationCategoryCode = nextCategoryCode.Response;
                ViewBag.ShowDataDiv = false;
            }
            // The data panel ends up shown on both branches, since this assignment follows the
            // earlier one.
            ViewBag.ShowDataDiv = true;
            return PartialView("_OrganizationStructureData", model);
        }

        [HttpPost]
        public async Task<ActionResult> Save(OrganizationStructureModel model)
        {
            // The permission checked depends on the posted id: an id means edit, and no id means
            // add.
            if (!CheckAuthorization((int)(model.OrganizationStructureId.HasValue ? UserMenus.OrganizationStructure_Edit : UserMenus.OrganizationStructure_Add)))
                return View(UnAuthorized);
            try
            {
                // A node without a parent is saved as a root with ParentId 0, and the validation
                // errors for ParentId and category are dropped so a root can pass ModelState.
                if (!model.ParentId.HasValue)
                {
                    model.ParentId = 0;
                    ModelState.Remove("ParentId");
                    ModelState.Remove("OrganizationCategoryCode");
                }
                else
                {
                    // Pairs are only checked when some manager code repeats. Rows (M1,G1) and
                    // (M1,G2) pass, while (M1,G1) twice is rejected. A null row list throws here
                    // and ends in the general error response.
                    var managerCodeCount = model.OrganizationStructureAndGroups.Select(p => p.ManagerCode).ToList();
                    var distinctCount = managerCodeCount.Distinct();
                    if (managerCodeCount.Count != distinctCount.Count())
                    {
                        foreach (var item in model.OrganizationStructureAndGroups)
                        {
                            int OrganizationStructureAndGroupsCount = model.OrganizationStructureAndGroups
                                .Where(p => p.ManagerCode == item.ManagerCode
                                && p.OrganizationGroupCode == item.OrganizationGroupCode).Count();
                            if (OrganizationStructureAndGroupsCount > 1)

                                return Json(new { status = false, message = OrganizationStructureRes.MsgOrganizationGroupAndMangerRequired }, JsonRequestBehavior.AllowGet);
                        }

                    }
                }
                if (ModelState.IsValid)
                {
                    WebApiResponse<OrganizationStructureModel> response;
                    if (model.OrganizationStructureId.HasValue)
                        response = await
                       _apiBasicDataService.EditOrganizationStructure(model, model.OrganizationStructureId);
                    else
                        response = await
                           _apiBasicDataService.AddOrganizationStructure(model);
                    // The add-validation refusal gets its own localized JSON answer, and any other
                    // failure goes through ResponseFailedMessage with the API status code.
                    if (!response.IsSucceded && response.Message == "ValidateOrganizationStructureAdd")
                    {
                        return Json(new { status = false, message = ResourceMessage<OrganizationStructureRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                    }
                    return response.IsSucceded
                        ? Json(new { status = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<OrganizationStructureRes>(response.Message, response.StatusCode);
                }

                // Invalid input returns the collected model errors and makes no API call.
                return Json(new { status = false, message = GetModelError() });
            }
            catch (Exception ex)
            {
                // Exceptions are logged and then fall through to the general error response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Save Organization Structure Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });

        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CheckAuthorization((int)UserMenus.OrganizationStructure_Delete))
                return View(UnAuthorized);
            try
            {
                bool status = false;

                WebApiResponse<bool> response = await _apiBasicDataService.RemoveOrganizationStructure(id);
                string message;

                // Success is read from the returned boolean, not from IsSucceded, so a failed call
                // whose payload stays false reports DeleteFailed.
                if (response.Response)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    message = ValidationMessageRes.DeleteFailed;
                }


                return Json(new { status = status, message = message });


            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Delete Organization Structure");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });

        }
        /// <summary>
        /// Returns the whole flat list as JSON, without the tree shaping that
        /// OrganizationStructure_Read applies.
        /// </summary>
        public async Task<ActionResult> GetOrganizationStructure()
        {
            WebApiResponse<IList<OrganizationStructureModel>> response = await _apiBasicDataService.GetOrganizationStructure();

            if (!response.IsSucceded)
                return ResponseFailedMessage<OrganizationStructureRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

    }
}
