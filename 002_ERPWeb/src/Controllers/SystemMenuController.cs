/*
 * Handles administration of system menus: listing them per application module, adding or editing a
 * menu, editing the security privileges attached to a menu, and serving menu lists and URLs as
 * JSON. After a menu is saved to the database, a companion SQL script is appended to a text file
 * under the application's DBScript folder, so the same change can be replayed on another database.
 * When a new menu asks for security privileges, the script step also allocates privilege IDs from
 * a per-module range, stores the privileges, and appends optional scripts for authorization
 * actions, API endpoints, request types, email templates and enum entries. Saving privileges
 * directly follows the same pattern, with each change appended to a second yearly script file.
 * Every action creates its own repository from the controller's ConnectionString and
 * CurrentLanguage, so no state is shared between requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using BLL.Common;
using BLL.WorkFlow;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using Models.WorkFlow;
using Kendo.Mvc.UI;
using System.Data.SqlClient;
using BLL.Base;
using System.Data;
using Kendo.Mvc.Extensions;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// Actions for System Menu controller.
    /// </summary>

    public class SystemMenuController : BaseController
    {
        /// <summary>
        /// Entry page for the menu administration screen. The Audit attribute decorates the action;
        /// what it records is decided by that attribute.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            // Access needs both the SystemMenu privilege and a current user flagged IsSST. Failing
            // either check returns the UnAuthorized view instead of the page.
            if (!CheckAuthorization((int)CommonPrivileges.SystemMenu) || !CurrentUser.IsSST)
                return View(UnAuthorized);
            AppModuleRepository appModuleRepository = new AppModuleRepository(ConnectionString, CurrentLanguage);
            // Only licensed modules are offered here, while the Save form lists every module
            // through GetAll. That lets a menu be assigned to a module the installation is not
            // licensed for.
            List<AppModuleModel> lstLicAppModules = appModuleRepository.GetLicensedAppModules();
            ViewBag.AppModules = lstLicAppModules;
            return View();
        }

        /// <summary>
        /// Reads the system menus of an application module.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>JSON result.</returns>
        public ActionResult SystemMenu_Read([DataSourceRequest] DataSourceRequest request, int appModuleCode)
        {
            // The repository method takes a list of module codes, so the single grid filter value
            // is wrapped in a one-element list.
            List<int> AppModuleCode = new List<int>();
            AppModuleCode.Add(appModuleCode);
            SystemMenuRepository modelRepository = new SystemMenuRepository(ConnectionString, this.CurrentLanguage);
            // ToDataSourceResult applies the Kendo grid's paging, sorting and filtering from the
            // request to the loaded list. AllowGet is set because the grid may read over GET.
            return Json(modelRepository.GetSystemMenuByModuelDetails(AppModuleCode).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Save System Menu.
        /// </summary>
        /// <param name="id">System Menu Code.</param>
        /// <returns>return view to Action.</returns>
        public ActionResult Save(int? id)
        {
            // The required privilege depends on the mode: an id means editing an existing menu,
            // and no id means adding a new one.
            CommonPrivileges commonPrivileges = id.HasValue ? CommonPrivileges.SaveEditSystemMenu : CommonPrivileges.SaveAddSystemMenu;
            if (!CheckAuthorization((int)commonPrivileges))
                return View(UnAuthorized);

            AppModuleRepository appModuleRepository = new AppModuleRepository(ConnectionString, CurrentLanguage);
            // The form's module picker is filled through ViewBag with all modules, not only the
            // licensed ones.
            List<AppModuleModel> lstAppModules = appModuleRepository.GetAll();
            ViewBag.AppModules = lstAppModules;
            SystemMenuModel systemMenu;
            SystemMenuRepository systemMenuRepository = new SystemMenuRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                // Editing loads the stored menu for the given code.
                systemMenu = systemMenuRepository.GetById(id.Value);
            }
            else
            {
                systemMenu = new SystemMenuModel();
                // New menus start with AddSecurityPrivilege ticked. On save, this makes the script
                // step allocate and store privileges unless the user clears it.
                systemMenu.AddSecurityPrivilege = true;
            }
            // AJAX callers, such as a popup window, get only the partial view. A normal navigation
            // gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(systemMenu);

            return View(systemMenu);
        }

        /// <summary>
        /// Posted form for both add and edit. Whether the model carries a SystemMenuCode decides
        /// which one.
        /// </summary>
        [HttpPost]
        public ActionResult Save(SystemMenuModel model)
        {

            // Same add-or-edit privilege rule as the GET action, keyed on the posted
            // SystemMenuCode instead of the route id.
            if (!CheckAuthorization((int)(model.SystemMenuCode.HasValue ? CommonPrivileges.SaveEditSystemMenu : CommonPrivileges.SaveAddSystemMenu)))
                return View(UnAuthorized);

            // Validation errors come back as a failed AjaxResult carrying the model error text.
            // Nothing is written to the database or to the script file.
            if (!ModelState.IsValid)
                return Json(new AjaxResult<bool, string>(false, GetModelError()));
            try
            {
                SystemMenuRepository systemMenuRepository = new SystemMenuRepository(ConnectionString, CurrentLanguage);

                // A posted code means the menu already exists, so it is updated in place. Without
                // a code, a new row is inserted.
                if (model.SystemMenuCode.HasValue)
                {
                    systemMenuRepository.Edit(model);
                    // The UPDATE script is appended only after the repository edit. Any exception
                    // from the file step is caught below, but the database change has already
                    // happened by then.
                    CreateAndUpdateScriptSystemMenuModelText(model, false);

                }
                else
                {
                    // Add returns the new menu's code. It is copied onto the model because the
                    // script step needs it for the INSERT statement and for allocating privileges.
                    int systemMenuCode = systemMenuRepository.Add(model);
                    model.SystemMenuCode = systemMenuCode;
                    CreateAndUpdateScriptSystemMenuModelText(model, true);
                }


                bool result;
                string message;
                // The reported outcome comes from this repository instance's OperationResult after
                // Edit or Add. The script method uses its own repository, so its calls do not
                // change this value.
                if (systemMenuRepository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new AjaxResult<bool, string>(result, message));
            }
            catch (Exception ex)
            {
                // Any exception, whether from the database or from writing the script file, is
                // logged under the Database category. The flow then falls through to the generic
                // error response.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save System Menu Error", false);
            }
            return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Appends the SQL that recreates this menu change to a yearly text file. When isAdd is
        /// true and privileges are requested, it also creates and stores the menu's security
        /// privileges. The add path reads the menu back with GetById, so the menu must already be
        /// saved and model.SystemMenuCode must be set before this runs.
        /// </summary>
        private void CreateAndUpdateScriptSystemMenuModelText(SystemMenuModel model, bool isAdd)
        {
            SystemMenuRepository systemMenuRepository = new SystemMenuRepository(ConnectionString, CurrentLanguage);
            StreamWriter file;
            // The path is relative to the application base directory and starts with a backslash,
            // so it is joined by plain concatenation with BaseDirectory.
            string PathText = @"\DBScript\CreatAndUpdataScriptSystemMenu";
            // Boolean flags are written into the script as the SQL bit literals 1 and 0.
            Int32 ShowInPrivilegePage = model.ShowInPrivilegePage ? 1 : 0;

            Int32 IsVisible = model.IsVisible ? 1 : 0;
            string ImageURL = model.ImageURL = model.ImageURL;
            
            // One script file per calendar year: the four-digit current year is appended to the
            // base name before the .txt extension.
            string PathName = PathText + DateTime.Now.Year.ToString() + ".txt";

            // A missing file is created, and an existing one is opened for append, so earlier
            // entries are kept. Each call writes a block framed by Start and End marker lines with
            // the current date.
            if (!System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + PathName))
                file = System.IO.File.CreateText(AppDomain.CurrentDomain.BaseDirectory + PathName);
            else
                file = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + PathName, true);

            // The add path scripts INSERTs and may generate privileges. The edit path below
            // scripts an UPDATE and rebuilds the module links.
            if (isAdd)
            {
                // A missing parent is written as the SQL literal null, so a root menu gets
                // ParentID NULL in the script.
                string ParentID = (model.ParentID != null) ? Convert.ToString(model.ParentID.Value) : "null";
                file.Write("\r\n--------------------------Start " + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-----------------------------");
                // Text values use the N'' prefix so that Arabic names keep their Unicode
                // characters when the script runs. ImageURL is the only text value written without
                // it. Each statement ends with Go as a batch separator.
                file.Write("\r\n\r\n\r\nINSERT [dbo].[SystemMenu] ([SystemMenuCode], [Name], [Arabic_Name], [ParentID], [ControllerName], [ActionName], [ImageURL], [HTTPMethod], [Sequence], [IsVisible], [ShowInPrivilegePage])\r\n"
                    + "VALUES(" + model.SystemMenuCode + ",N'" + model.Name + "',N'" + model.Arabic_Name + "'," + ParentID + ",N'" + model.ControllerName + "',N'" + model.ActionName + "','" + ImageURL + "',N'" + model.HTTPMethod + "'," + model.Sequence + "," + IsVisible + "," + ShowInPrivilegePage + ")\r\nGo\r\n\r\n");
                // One link row is scripted for each module assigned to the menu. Each row uses the
                // new model.SystemMenuCode, not the code carried on the module entry.
                foreach (SystemMenuModuleModel m in model.SystemMenuModules)
                {
                    int SystemModule = systemMenuRepository.SystemMenuModuleCode(m.SystemMenuCode, m.AppModuleCode);
                    file.Write("INSERT[dbo].[SystemMenuModule]( [SystemMenuCode], [AppModuleCode]) VALUES(" + model.SystemMenuCode + "," + m.AppModuleCode + ")\r\nGo\r\n");
                }

                // Signature menus are handled by their own region further down, so this block
                // covers ordinary menus that asked for privileges.
                if (model.AddSecurityPrivilege && !model.IsSignatureMenu)
                {
                    // The menu is read back from the database after the insert. Its stored name
                    // and module list are what the privilege descriptions and module lookup use.
                    SystemMenuModel parent = systemMenuRepository.GetById(model.SystemMenuCode.Value);
                    // The first linked module decides the privilege ID range. A menu with no
                    // modules gives 0, which falls into the default branch and stops the method.
                    int ModulCode = parent.SystemMenuModules.Select(p => p.AppModuleCode).FirstOrDefault();
                    int oldPrivilegeCode = 0;
                    int newPrivilegeCode = 0;
                    // Each module has a pair of codes that GetNewPrivilegeId uses to pick the
                    // first privilege ID. For example, a module code of 2 passes 2003 and 3000.
                    // Codes 3 and 14 share the same pair.
                    switch (ModulCode)
                    {
                        case 1://WorkFlow Legacy
                        case 16:
                            oldPrivilegeCode = 15005;
                            newPrivilegeCode = 16000;
                            break;
                        case 2://FinancialAccounting
                            oldPrivilegeCode = 2003;
                            newPrivilegeCode = 3000;
                            break;
                        case 3://AssetManagement
                            oldPrivilegeCode = 9002;
                            newPrivilegeCode = 10000;
                            break;
                        case 4://HumanResources
                            oldPrivilegeCode = 5002;
                            newPrivilegeCode = 6000;
                            break;
                        case 5://Payroll
                            oldPrivilegeCode = 7002;
                            newPrivilegeCode = 8000;
                            break;
                        case 6://StudentInformationSystem
                            oldPrivilegeCode = 1000;
                            newPrivilegeCode = 2000;
                            break;
                        case 7://CourseRegistration
                            oldPrivilegeCode = 8002;
                            newPrivilegeCode = 9000;
                            break;
                        case 8://PerformanceManagementAppraisal
                            oldPrivilegeCode = 26002;
                            newPrivilegeCode = 27000;
                            break;
                        case 9://SalesManagement
                            oldPrivilegeCode = 11002;
                            newPrivilegeCode = 12000;
                            break;
                        case 10://BudgetManagement
                            oldPrivilegeCode = 12012;
                            newPrivilegeCode = 13000;
                            break;
                        case 11://StaffAttendance
                            oldPrivilegeCode = 13013;
                            newPrivilegeCode = 14000;
                            break;
                        case 12://StoreManagement
                            oldPrivilegeCode = 14010;
                            newPrivilegeCode = 15000;
                            break;
                        case 13:
                            oldPrivilegeCode = 16005;
                            newPrivilegeCode = 17000;
                            break;
                        case 14:
                            oldPrivilegeCode = 9002;
                            newPrivilegeCode = 10000;
                            break;
                        case 15:
                            oldPrivilegeCode = 17005;
                            newPrivilegeCode = 18000;
                            break;
                        case 17:
                            oldPrivilegeCode = 22000;
                            newPrivilegeCode = 23000;
                            break;
                        case 18:// General Ledger
                            oldPrivilegeCode = 23000;
                            newPrivilegeCode = 24000;
                            break;
                        case 20:// Training Development
                            oldPrivilegeCode = 24000;
                            newPrivilegeCode = 25000;
                            break;
                        case 22: // Personal
                            oldPrivilegeCode = 4000;
                            newPrivilegeCode = 5000;
                            break;
                        // For an unmapped module the file is closed and the method returns. The
                        // menu's INSERT lines stay in the file, but no End marker and no
                        // privileges are written.
                        default:
                            file.Close();
                            return;
                    }
                    // The first new privilege ID. Later privileges for this menu take consecutive
                    // values from here.
                    int securityPrivilege = systemMenuRepository.GetNewPrivilegeId(oldPrivilegeCode, newPrivilegeCode);
                    // The first ID for SecurityPrivilegeActions rows. It is incremented in step
                    // with the privilege ID.
                    int securityPrivilegeActionCode = systemMenuRepository.GetNewSecurityPrivilegeActionsId();
                    List<SecurityPrivilegeModel> securityPrivilegList = new List<SecurityPrivilegeModel>();
                    List<SecurityPrivilegeModel> lstEnum = new List<SecurityPrivilegeModel>();
                    List<SecurityPrivilegeActionModel> lstSecurityPrivilegeActions = new List<SecurityPrivilegeActionModel>();
                    // Starting IDs for the API endpoint rows and their detail rows, read once and
                    // then incremented locally for each endpoint.
                    int countapendedponint = systemMenuRepository.GetMaxSecurityPrivEndPointId();
                    int countapendedpondetail = systemMenuRepository.GetSecurityPrivEndPointsDetailId();
                    List<SecurityPrivilegeEndPointsModel> lstendpoints = new List<SecurityPrivilegeEndPointsModel>();
                    List<SecurityPrivilegeEndPointsDetailsModel> lstendpointdetails = new List<SecurityPrivilegeEndPointsDetailsModel>();
                    // A menu without a controller is treated as a grouping node and gets one
                    // privilege of type 1, described by the menu's own names.
                    if (string.IsNullOrEmpty(model.ControllerName))
                    {
                        SecurityPrivilegeModel securityPrivilegeModel = new SecurityPrivilegeModel
                        {
                            ID = securityPrivilege,
                            DescriptionAR = parent.Arabic_Name,
                            DescriptionEN = parent.Name,
                            SystemMenuCode = model.SystemMenuCode.Value,
                            PrivilegeType = 1
                        };
                        securityPrivilegList.Add(securityPrivilegeModel);
                    }
                    else
                    {
                        // The loop bound of 6 produces Index, View, Add, Edit, Delete and Save, in
                        // that order, so each one's ID is the starting ID plus its index.
                        for (int i = 0; i < 6; i++)//Add 6 privileges: Index, View, Add, Edit, Delete, Save
                        {
                            // Only the first entry (Index) is type 1. All the others are type 2.
                            // Only type 2 entries get enum lines.
                            int PrivilegeType = i == 0 ? 1 : 2;
                            string name = null;
                            string arName = null;
                            string actionName = null;
                            int actionType = 0;
                            string httpMethode = null;
                            // The number of slashes in ControllerName decides which path segment
                            // is treated as the controller name here and in the action and
                            // endpoint rows.
                            int countSlash = model.ControllerName.Count(c => c == '/');
                            switch (i)
                            {
                                case 0:
                                    actionName = "Index";
                                    actionType = 0;
                                    httpMethode = "get";
                                    break;
                                case 1:
                                    name = "View";
                                    arName = "عرض";
                                    // With two or more slashes, the third segment plus _Read is
                                    // used. For example, /Finance/Invoice splits into "", Finance
                                    // and Invoice, giving Invoice_Read. With fewer slashes, the
                                    // segment at that count is used as it stands: plain Invoice
                                    // gives Invoice, and /Invoice also gives Invoice.
                                    actionName = countSlash > 1 ? model.ControllerName.Split('/')[2] + "_Read" : model.ControllerName.Split('/')[countSlash];
                                    actionType = 0;
                                    httpMethode = "post";
                                    break;
                                case 2:
                                    name = "Add";
                                    arName = "إضافة";
                                    actionName = "Save";
                                    actionType = 1;
                                    httpMethode = "get";
                                    break;
                                case 3:
                                    name = "Edit";
                                    arName = "تعديل";
                                    actionName = "Save";
                                    actionType = 2;
                                    httpMethode = "get";
                                    break;
                                case 4:
                                    name = "Delete";
                                    arName = "حذف";
                                    actionName = "Delete";
                                    actionType = 0;
                                    httpMethode = "post";
                                    break;
                                case 5:
                                    name = "Save";
                                    arName = "حفظ";
                                    actionName = "Save";
                                    actionType = 0;
                                    httpMethode = "post";
                                    break;
                                case 6:
                                    name = "Cancel";
                                    arName = "الغاء";
                                    actionName = "Cancel";
                                    actionType = 0;
                                    httpMethode = "post";
                                    break;
                            }
                            // The Index privilege carries the menu name alone. Other privileges
                            // prefix the operation, so a menu named Invoices gives View Invoices.
                            SecurityPrivilegeModel securityPrivilegeModel = new SecurityPrivilegeModel
                            {
                                ID = securityPrivilege,
                                DescriptionAR = i == 0 ? parent.Arabic_Name : arName + " " + parent.Arabic_Name,
                                DescriptionEN = i == 0 ? parent.Name : name + " " + parent.Name,
                                SystemMenuCode = model.SystemMenuCode.Value,
                                PrivilegeType = Convert.ToByte(PrivilegeType)
                            };
                            // Non-Index privileges also produce an enum entry. Its name is the
                            // first word of the menu name joined to the operation, without a
                            // space.
                            if (PrivilegeType > 1)
                            {
                                // Split() with no arguments splits on whitespace. A menu named
                                // Student Balances yields Student, so the View entry is named
                                // StudentView.
                                string[] arrName = parent.Name.Split();
                                SecurityPrivilegeModel Enumename = new SecurityPrivilegeModel
                                {
                                    ID = securityPrivilege,
                                    DescriptionEN = arrName[0] + name,
                                };
                                lstEnum.Add(Enumename);
                            }
                            // Authorization action rows are only collected when the form asks for
                            // them. They are later written to the script but not saved to the
                            // database.
                            if (model.AddDALTATOAuthorizationActionFilterBefore)
                            {
                                string area = "";
                                // Maps the module to the MVC area name written into each action
                                // row. Modules not listed get an empty area.
                                switch (ModulCode)
                                {
                                    case 1:
                                        area = "WorkFlow";
                                        break;
                                    case 4:
                                        area = "Recruitment";
                                        break;
                                    case 8:
                                        area = "PMS";
                                        break;
                                    case 10:
                                        area = "Budget";
                                        break;
                                    case 11:
                                        area = "Attendance";
                                        break;
                                    case 12:
                                    case 17:
                                        area = "Inventory";
                                        break;
                                    case 14:
                                        area = "Archive";
                                        break;
                                    case 16:
                                        area = "WFAcademic";
                                        break;
                                    case 18:// General Ledger
                                        area = "GenerlLedger";
                                        break;
                                    case 20:// Training Development
                                        area = "Training";
                                        break;
                                    case 22: // Personal
                                        area = "Personal";
                                        break;
                                    default:
                                        area = "";
                                        break;
                                }

                                SecurityPrivilegeActionModel securityPrivilegeActionModel = new SecurityPrivilegeActionModel
                                {
                                    ID = securityPrivilegeActionCode,
                                    AreaName = area,
                                    ControllerName = countSlash > 1 ? model.ControllerName.Split('/')[2] : model.ControllerName.Split('/')[countSlash],
                                    ActionName = actionName,
                                    ActionType = actionType,
                                    HTTPMethod = httpMethode,
                                    SecurityPrivilegeID = securityPrivilege
                                };
                                lstSecurityPrivilegeActions.Add(securityPrivilegeActionModel);
                            }
                            // Adding the privilege and then incrementing both counters keeps
                            // privilege IDs and action IDs consecutive and aligned with the loop
                            // index.
                            securityPrivilegList.Add(securityPrivilegeModel);
                            securityPrivilege++;
                            securityPrivilegeActionCode++;
                        }
                        #region AddEndpoints
                        // Endpoint rows are scripted only for ordinary, non-request menus that
                        // have the endpoint option set. They rely on the six privileges built
                        // above being present.
                        if (!model.IsRequestMenu && !model.IsSignatureMenu && model.AddEndPointAndEndPointDetail)
                        {
                            // Add EndPoint
                            for (int i = 1; i < 6; i++)
                            {

                                string ActionName = null;
                                string HttpMethod = null;
                                int securityPrivilegeID = 0;
                                // The same slash count as above, computed again for the endpoint
                                // names.
                                int countQuest = model.ControllerName.Count(c => c == '/');
                                switch (i)
                                {
                                    case 1:
                                        //'Get+//StudentBalances = GetStudentBalancesSearch
                                        ActionName = "Get" + (countQuest > 1 ? model.ControllerName.Split('/')[2] : model.ControllerName.Split('/')[countQuest]) + "Search";
                                        HttpMethod = "post";
                                        // Index 1 of the privilege list is always the View
                                        // privilege, because the list was filled in loop order.
                                        securityPrivilegeID = securityPrivilegList[1].ID;
                                        break;
                                    case 2:
                                        //Put
                                        ActionName = "Put";
                                        HttpMethod = "Put";
                                        // The last privilege in the list is Save, so both the Put
                                        // and post endpoints are tied to it. If privileges start
                                        // at 3005, Save is 3010.
                                        securityPrivilegeID = securityPrivilegList.Last().ID;
                                        break;
                                    case 3:
                                        //Post = Save
                                        ActionName = "post";
                                        HttpMethod = "post";
                                        securityPrivilegeID = securityPrivilegList.Last().ID;
                                        break;
                                    case 4:
                                        //Delete
                                        ActionName = "Delete";
                                        HttpMethod = "Delete";
                                        // Privilege IDs are consecutive, so the last ID minus 1 is
                                        // the Delete privilege. With a start of 3005, that is
                                        // 3009. If no such ID is in the list, FirstOrDefault gives
                                        // 0.
                                        securityPrivilegeID = securityPrivilegList.Where(p => p.ID == (securityPrivilegList.Last().ID - 1)).Select(p => p.ID).FirstOrDefault();
                                        break;
                                    case 5:
                                        //Get
                                        ActionName = "Get";
                                        HttpMethod = "Get";
                                        // The last ID minus 2 is the Edit privilege. With a start
                                        // of 3005, that is 3008, so the Get endpoint is tied to
                                        // Edit.
                                        securityPrivilegeID = securityPrivilegList.Where(p => p.ID == (securityPrivilegList.Last().ID - 2)).Select(p => p.ID).FirstOrDefault();
                                        break;
                                }
                                // Endpoint rows leave AreaName empty here, and the script below
                                // writes NULL for ApiName and AreaName.
                                SecurityPrivilegeEndPointsModel EndPoint = new SecurityPrivilegeEndPointsModel
                                {
                                    Id = countapendedponint,
                                    AreaName = "",
                                    ControllerName = countQuest > 1 ? model.ControllerName.Split('/')[2] : model.ControllerName.Split('/')[countQuest],
                                    ActionName = ActionName,
                                    HTTPMethod = HttpMethod,
                                };

                                lstendpoints.Add(EndPoint);

                                // Each detail row links one endpoint to the privilege chosen in
                                // the switch. Its endpoint id is the same counter value used for
                                // the endpoint row just built.
                                SecurityPrivilegeEndPointsDetailsModel pointsDetails = new SecurityPrivilegeEndPointsDetailsModel
                                {
                                    Id = countapendedpondetail,
                                    SecurityPrivilegeEndPointId = countapendedponint,
                                    SecurityPrivilegeId = securityPrivilegeID
                                };
                                lstendpointdetails.Add(pointsDetails);
                                // Both counters advance together, so each endpoint and its detail
                                // row are created as a pair for each of the five endpoints.
                                countapendedponint++;
                                countapendedpondetail++;

                            }
                        }
                        #endregion

                    }
                    // Of everything built above, only the privilege list is saved to the database
                    // here. Actions, endpoints, request types, email templates and enum lines only
                    // go to the script.
                    var result = systemMenuRepository.SaveSecurityPrivilege(securityPrivilegList);
                    // If the save reports nothing stored, none of the privilege or follow-on
                    // scripts are written. The End marker is still appended below.
                    if (result > 0)
                    {
                        foreach (SecurityPrivilegeModel x in securityPrivilegList)
                        {
                            file.Write("\r\nINSERT[dbo].[SecurityPrivilege]([ID], [DescriptionAR], [DescriptionEN], [SystemMenuCode], [PrivilegeType]) VALUES(" + x.ID.ToString() + ",N'" + x.DescriptionAR + "',N'" + x.DescriptionEN + "'," + x.SystemMenuCode.ToString() +
                                          "," + x.PrivilegeType.ToString() + ")\r\n");
                        }
                        // A single Go closes the batch of privilege INSERTs, instead of one Go per
                        // statement.
                        file.Write("Go\r\n");
                        /// append in project these files for Automatic sitescript generated
                        /// 1-DALTATOAuthorizationActionFilter4Code 
                        /// 2-Controler
                        /// 3- EndPoint and Enum class 
                        if (model.AddDALTATOAuthorizationActionFilterBefore && lstSecurityPrivilegeActions.Count > 0)
                        {
                            file.Write("\r\n-- SSTAuthorizationActionFilterBefore (script only not added in db Check it and run if you want) \r\n");

                            foreach (SecurityPrivilegeActionModel item in lstSecurityPrivilegeActions)
                            {
                                file.Write("\r\nINSERT [dbo].[SecurityPrivilegeActions] ([ID], [AreaName], [ControllerName], [ActionName], [ActionType], [HTTPMethod], [SecurityPrivilegeID]) VALUES("
                                    + item.ID + ",N'"
                                    + item.AreaName + "',N'"
                                    + item.ControllerName + "',N'"
                                    + item.ActionName + "',"
                                    + item.ActionType + ",N'"
                                    + item.HTTPMethod + "',"
                                    + item.SecurityPrivilegeID
                                    + ")\r\n");
                            }
                        }
                        // Endpoints and their details are scripted as two separate lists. Each
                        // endpoint row is written before any detail row that points to it.
                        if (model.AddEndPointAndEndPointDetail && lstendpoints.Count > 0 && lstendpoints.Count > 0)
                        {
                            file.Write("\r\n-- Api security privilege End Point (script only not added in db Check it and run if you want) \r\n");
                            foreach (var item in lstendpoints)
                            {
                                file.Write("\r\nINSERT [dbo].[SecurityPrivilegeEndPoints] ([Id], [ApiName], [AreaName], [ControllerName], [ActionName], [HTTPMethod]) VALUES("
                                    + item.Id + ",NULL, NULL,N'"
                                    + item.ControllerName + "',N'"
                                    + item.ActionName + "',N'"
                                    + item.HTTPMethod
                                    + "')\r\nGo");
                            }
                            file.Write("\r\n-- Api security privilege End Point Detail (script only not added in db Check it and run if you want) \r\n");
                            foreach (var item in lstendpointdetails)
                            {
                                file.Write("\r\nINSERT [dbo].[SecurityPrivilegeEndPointsDetails] ([Id], [SecurityPrivilegeEndPointId], [SecurityPrivilegeId], [RequestTypeId]) VALUES("
                                    + item.Id + ","
                                    + item.SecurityPrivilegeEndPointId + ","
                                    + item.SecurityPrivilegeId
                                    + ", NULL)\r\nGo");

                            }
                        }
                        /// request part
                        if (model.IsRequestMenu)
                        {
                            // Request menus get a scripted request type and four email template
                            // types and templates. New IDs are read from the repositories, and
                            // nothing here is saved to the database.
                            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                            int requestTypeId = requestTypeRepository.GetNewrequestTypeId();
                            int emailtemplatTypeCode = systemMenuRepository.GetNewEmailTemplateTypeCode();
                            int emailtemplatCode = systemMenuRepository.GetNewEmailTemplateCode();
                            // The RequestInbox menu code is compared with the menu's parent to
                            // choose the CategoryCode written below.
                            SystemMenus appendRequestInboxMenu = SystemMenus.RequestInbox;

                            file.Write("\r\n-- RequestType sqript run it if you want ( by default not Automatic run )\r\n");
                            // CategoryCode is written as 2 when the menu sits directly under
                            // RequestInbox, and as 1 otherwise. IsApi and IsMasterRequest are both
                            // written as 1.
                            file.Write("\r\nINSERT[dbo].[WF_RequestType]([RequestTypeId], [RequestTypeName], [RequestTypeNameEn], [IsEditable], [SenderUserName], [SenderFrom], [SenderPassword], [SenderHostName], [SenderPort], [SenderName], [SubmitBeforRequestDate], [SubmitAfterRequestDate], [IsUsed], [CanDelegation], [DisplayUserName], [HaveAttachment],[WorkedByDefaultContract],[CategoryCode],[RequestTypeGroupCode], [IsApi], [IsMasterRequest]) VALUES("
                                + requestTypeId + ",N'"
                                + model.Arabic_Name + "',N'"
                                + model.Name + "',"
                                + "0"
                                + ",N'notifications@mail.example',N'notifications@mail.example',N'1',N'smtp.sendgrid.net',"
                                + 587
                                + ",N'DALTATO',NULL,NULL,1,1,0,0,0,"
                                + ((model.ParentID == (int)appendRequestInboxMenu) ? 2 : 1)
                                + ","
                                + model.RequestTypeGroupCode
                                + ","
                                + 1
                                + ","
                                + 1
                                + ")\r\nGo");
                            file.Write("\r\n-- EmailTemplateType sqript run it if you want ( by default not Automatic run )\r\n");
                            List<EmailTemplateTypeModel> lstEmailTypes = new List<EmailTemplateTypeModel>();
                            List<EmailTemplateModel> lstEmailTemplet = new List<EmailTemplateModel>();
                            // Runs four times to create Sending, Accept, Refuse and Cancel. Each
                            // gets one template type and one template, and the two are linked by
                            // the type code.
                            for (int i = 1; i < 5; i++)
                            {
                                string tname = null;
                                string arname = null;
                                switch (i)
                                {
                                    case 1:
                                        tname = "Sending";
                                        arname = "ارسال";
                                        break;
                                    case 2:
                                        tname = "Accept";
                                        arname = "الموافقة على";
                                        break;
                                    case 3:
                                        tname = "Refuse";
                                        arname = "رفض";
                                        break;
                                    case 4:
                                        tname = "Cancel";
                                        arname = "الغاء";
                                        break;
                                }
                                // Each type is tied to the module found above. In the script it is
                                // also tied to the new request type ID.
                                EmailTemplateTypeModel emailTemplateTypeModel = new EmailTemplateTypeModel
                                {
                                    EmailTemplateTypeCode = emailtemplatTypeCode,
                                    Name = parent.Name + " " + tname,
                                    Arabic_Name = arname + " " + parent.Arabic_Name,
                                    IsEditable = false,
                                    AppModuleCode = ModulCode
                                };
                                lstEmailTypes.Add(emailTemplateTypeModel);

                                // Each template starts with the Arabic operation word as both
                                // subject and body. It is marked as the default template for its
                                // type.
                                EmailTemplateModel emailTemplateModel = new EmailTemplateModel
                                {
                                    EmailTemplateCode = emailtemplatCode,
                                    Name = parent.Name + " " + tname,
                                    Arabic_Name = arname + " " + parent.Arabic_Name,
                                    EmailTemplateTypeCode = emailtemplatTypeCode,
                                    Subject = arname,
                                    Body = arname,
                                    IsDefault = true,
                                    SubjectAppendCode = null
                                };
                                lstEmailTemplet.Add(emailTemplateModel);
                                // Both codes advance in step, so template n always refers to type
                                // n.
                                emailtemplatTypeCode++;
                                emailtemplatCode++;
                            }
                            // The script sets IDENTITY_INSERT to ON because it supplies explicit
                            // codes for EmailTemplateType. It is switched back OFF right after the
                            // inserts.
                            file.Write("SET IDENTITY_INSERT[dbo].[EmailTemplateType] ON");
                            foreach (EmailTemplateTypeModel x in lstEmailTypes)
                            {
                                file.Write("\r\nINSERT[dbo].[EmailTemplateType]([EmailTemplateTypeCode], [Name],[Arabic_Name], [IsEditable],[AppModuleCode],[RequestTypeCode],[HaveUserAccount]) VALUES(" + x.EmailTemplateTypeCode.ToString() + ",N'"
                                    + x.Name + "',N'" + x.Arabic_Name + "'," + 0 + "," + x.AppModuleCode.ToString() + ","
                                    + requestTypeId.ToString() + ", 1 )\r\n");
                            }
                            file.Write("SET IDENTITY_INSERT [dbo].[EmailTemplateType] OFF");

                            file.Write("\r\n-- EmailTemplate sqript run it if you want ( by default not Automatic run )\r\n");
                            file.Write("SET IDENTITY_INSERT [dbo].[EmailTemplate] ON ");
                            foreach (EmailTemplateModel x in lstEmailTemplet)
                            {
                                file.Write("\r\nINSERT[dbo].[EmailTemplate]([EmailTemplateCode], [Name], [Arabic_Name], [EmailTemplateTypeCode], [Subject], [Body], [IsDefault], [SubjectAppendCode]) VALUES("
                                    + x.EmailTemplateCode.ToString() + ",N'"
                                    + x.Name + "',N'"
                                    + x.Arabic_Name + "',"
                                    + x.EmailTemplateTypeCode.ToString() + ",N'"
                                    + x.Subject + "',N'"
                                    + x.Body + "',"
                                    + 1 + ",NULL)\r\n");
                            }
                            file.Write("SET IDENTITY_INSERT [dbo].[EmailTemplate] OFF");
                        }
                        #region EnumScript
                        // Enum lines are written as C# source text, name equals ID followed by a
                        // comma, and are marked with a comment header. They are not SQL, so this
                        // part of the file is meant to be copied into code.
                        if (lstEnum.Count > 0)
                        {
                            file.Write("\r\n//////// Enum \r\n");
                            foreach (var item in lstEnum)
                            {
                                file.Write("\r\n" + item.DescriptionEN + " = " + item.ID + " ,");
                            }
                        }
                        #endregion
                    }
                }
                #region SignatureMenu

                // Signature menus use their own privilege set. The code above skips them through
                // the IsSignatureMenu check, so only one of the two regions runs for a given menu.
                if (model.IsSignatureMenu && model.AddSecurityPrivilege)
                {
                    SystemMenuModel parent = systemMenuRepository.GetById(model.SystemMenuCode.Value);
                    // As above, the first linked module chooses the ID range. No modules gives 0
                    // and stops the method in the default branch.
                    int ModulCode = parent.SystemMenuModules.Select(p => p.AppModuleCode).FirstOrDefault();
                    int oldPrivilegeCode = 0;
                    int newPrivilegeCode = 0;
                    // This mapping covers fewer modules than the ordinary one. Codes such as 13,
                    // 14, 16 and above 17 fall to the default branch here.
                    switch (ModulCode)
                    {
                        case 1://WorkFlow Legacy
                        case 16:
                            oldPrivilegeCode = 15005;
                            newPrivilegeCode = 16000;
                            break;
                        case 2://FinancialAccounting
                            oldPrivilegeCode = 2003;
                            newPrivilegeCode = 3000;
                            break;
                        case 3://AssetManagement
                            oldPrivilegeCode = 9002;
                            newPrivilegeCode = 10000;
                            break;
                        case 4://HumanResources
                            oldPrivilegeCode = 5002;
                            newPrivilegeCode = 6000;
                            break;
                        case 5://Payroll
                            oldPrivilegeCode = 7002;
                            newPrivilegeCode = 8000;
                            break;
                        case 6://StudentInformationSystem
                            oldPrivilegeCode = 1000;
                            newPrivilegeCode = 2000;
                            break;
                        case 7://CourseRegistration
                            oldPrivilegeCode = 8002;
                            newPrivilegeCode = 9000;
                            break;
                        case 8://PerformanceManagementAppraisal
                            oldPrivilegeCode = 26002;
                            newPrivilegeCode = 27000;
                            break;
                        case 9://SalesManagement
                            oldPrivilegeCode = 11002;
                            newPrivilegeCode = 12000;
                            break;
                        case 10://BudgetManagement
                            oldPrivilegeCode = 12012;
                            newPrivilegeCode = 13000;
                            break;
                        case 11://StaffAttendance
                            oldPrivilegeCode = 13013;
                            newPrivilegeCode = 14000;
                            break;
                        case 12://StoreManagement
                            oldPrivilegeCode = 14010;
                            newPrivilegeCode = 15000;
                            break;
                        case 15:
                            oldPrivilegeCode = 17005;
                            newPrivilegeCode = 18000;
                            break;
                        case 17:
                            oldPrivilegeCode = 22000;
                            newPrivilegeCode = 23000;
                            break;
                        // For an unmapped module the file is closed without an End marker, and no
                        // signature privileges are generated.
                        default:
                            file.Close();
                            return;
                    }
                    int securityPrivilege = systemMenuRepository.GetNewPrivilegeId(oldPrivilegeCode, newPrivilegeCode);
                    int securityPrivilegeActionCode = systemMenuRepository.GetNewSecurityPrivilegeActionsId();
                    List<SecurityPrivilegeModel> securityPrivilegList = new List<SecurityPrivilegeModel>();
                    List<SecurityPrivilegeModel> lstEnum = new List<SecurityPrivilegeModel>();
                    List<SecurityPrivilegeActionModel> lstSecurityPrivilegeActions = new List<SecurityPrivilegeActionModel>();
                    // A signature menu without a controller gets one type 1 privilege named after
                    // the menu.
                    if (string.IsNullOrEmpty(model.ControllerName))
                    {

                        SecurityPrivilegeModel securityPrivilegeModel = new SecurityPrivilegeModel
                        {
                            ID = securityPrivilege,
                            DescriptionAR = parent.Arabic_Name,
                            DescriptionEN = parent.Name,
                            SystemMenuCode = model.SystemMenuCode.Value,
                            PrivilegeType = 1
                        };
                        securityPrivilegList.Add(securityPrivilegeModel);
                    }
                    else
                    {
                        // The eight signature privileges take consecutive IDs from the starting
                        // value, in the order listed in the loop comment.
                        for (int i = 0; i < 8; i++)//Add 8 privileges: Index, View, Edit, Save, Multiple Save, View Employee History, Inverse Request, Choose All Requests
                        {
                            int PrivilegeType = i == 0 ? 1 : 2;
                            string name = null;
                            string arName = null;
                            string actionName = null;
                            int actionType = 0;
                            string httpMethode = null;
                            switch (i)
                            {
                                case 0:
                                    actionName = "Index";
                                    actionType = 0;
                                    httpMethode = "get";
                                    break;
                                case 1:
                                    name = "View";
                                    arName = "عرض";
                                    // The signature path always uses the third segment of
                                    // ControllerName. This requires at least two slashes: fewer
                                    // throws IndexOutOfRangeException, which reaches the catch in
                                    // Save after the menu is already stored.
                                    actionName = model.ControllerName.Split('/')[2] + "_Read";
                                    actionType = 0;
                                    httpMethode = "post";
                                    break;
                                case 2:
                                    name = "Edit";
                                    arName = "تعديل";
                                    actionName = "Save";
                                    actionType = 2;
                                    httpMethode = "get";
                                    break;
                                case 3:
                                    name = "Save";
                                    arName = "حفظ";
                                    actionName = "Save";
                                    actionType = 0;
                                    httpMethode = "post";
                                    break;
                                case 4:
                                    name = "Multiple Save";
                                    arName = "حفظ متعدد للاعتماد";
                                    actionName = "SaveRequestSignatureLst";
                                    actionType = 0;
                                    httpMethode = "post";
                                    break;
                                // The last three entries set only names, so they produce
                                // privileges and enum entries but no action name or HTTP method.
                                case 5:
                                    name = "View Employee History";
                                    arName = "عرض سجل الموظف";
                                    break;
                                case 6:
                                    name = "Inverse Request";
                                    arName = "ارجاع الطلب";
                                    break;
                                case 7:
                                    name = "Choose All Requests";
                                    arName = "اختيار كل الطلبات";
                                    break;
                            }
                            SecurityPrivilegeModel securityPrivilegeModel = new SecurityPrivilegeModel
                            {
                                ID = securityPrivilege,
                                DescriptionAR = i == 0 ? parent.Arabic_Name : i < 4 ? arName + " " + parent.Arabic_Name : arName,
                                DescriptionEN = i == 0 ? parent.Name : i < 4 ? name + " " + parent.Name : name,
                                SystemMenuCode = model.SystemMenuCode.Value,
                                PrivilegeType = Convert.ToByte(PrivilegeType)
                            };
                            if (PrivilegeType > 1)
                            {
                                // Unlike the ordinary branch, this split is on the space character
                                // only. The first word is still used as the enum name prefix.
                                string[] arrName = parent.Name.Split(' ');
                                SecurityPrivilegeModel Enumename = new SecurityPrivilegeModel
                                {
                                    ID = securityPrivilege,
                                    DescriptionEN = arrName[0] + name,
                                };
                                lstEnum.Add(Enumename);
                            }
                            // Action rows are only created for the first four entries. These are
                            // the ones with an action name and HTTP method.
                            if (model.AddDALTATOAuthorizationActionFilterBefore && i < 4)
                            {
                                string area = "";
                                // The area mapping here differs from the ordinary branch, for
                                // example module 13 maps to NotificationService.
                                switch (ModulCode)
                                {
                                    case 1:
                                        area = "WorkFlow";
                                        break;
                                    case 4:
                                        area = "Recruitment";
                                        break;
                                    case 10:
                                        area = "Budget";
                                        break;
                                    case 11:
                                        area = "Attendance";
                                        break;
                                    case 12:
                                    case 17:
                                        area = "Inventory";
                                        break;
                                    case 13:
                                        area = "NotificationService";
                                        break;
                                    case 16:
                                        area = "WFAcademic";
                                        break;
                                    case 18:// General Ledger
                                        area = "GenerlLedger";
                                        break;
                                    case 19:// Training Development
                                        area = "Training";
                                        break;
                                    case 20: // Personal
                                        area = "Personal";
                                        break;
                                    default:
                                        area = "";
                                        break;
                                }

                                SecurityPrivilegeActionModel securityPrivilegeActionModel = new SecurityPrivilegeActionModel
                                {
                                    ID = securityPrivilegeActionCode,
                                    AreaName = area,
                                    ControllerName = model.ControllerName.Split('/')[2],
                                    ActionName = actionName,
                                    ActionType = actionType,
                                    HTTPMethod = httpMethode,
                                    SecurityPrivilegeID = securityPrivilege
                                };
                                lstSecurityPrivilegeActions.Add(securityPrivilegeActionModel);
                            }
                            securityPrivilegList.Add(securityPrivilegeModel);
                            securityPrivilege++;
                            securityPrivilegeActionCode++;
                        }
                    }
                    // No repository save happens in this region. The signature privileges go only
                    // to the script, and the check that follows always passes.
                    int result = 1;
                    if (result > 0)
                    {
                        foreach (SecurityPrivilegeModel x in securityPrivilegList)
                        {
                            file.Write("\r\nINSERT[dbo].[SecurityPrivilege]([ID], [DescriptionAR], [DescriptionEN], [SystemMenuCode], [PrivilegeType]) VALUES(" + x.ID.ToString() + ",N'" + x.DescriptionAR + "',N'" + x.DescriptionEN + "'," + x.SystemMenuCode.ToString() +
                                          "," + x.PrivilegeType.ToString() + ")\r\n");
                        }
                        // One Go closes the batch of signature privilege INSERTs.
                        file.Write("\r\nGo\r\n");
                        /// append in project these files for Automatic sitescript generated
                        /// 1-DALTATOAuthorizationActionFilter4Code 
                        /// 2-Controler
                        /// 3- EndPoint and Enum class 
                        /// when signature menu only add [SecurityPrivilegeActions] and enum in automaticScript 
                        #region SecurityPrivilegeActionsScript  after gennerate all menu
                        if (model.AddDALTATOAuthorizationActionFilterBefore && lstSecurityPrivilegeActions.Count > 0)
                        {
                            file.Write("\r\n-- SSTAuthorizationActionFilterBefore (script only not added in db Check it and run if you want) \r\n");
                            foreach (SecurityPrivilegeActionModel item in lstSecurityPrivilegeActions)
                            {
                                file.Write("\r\nINSERT [dbo].[SecurityPrivilegeActions] ([ID], [AreaName], [ControllerName], [ActionName], [ActionType], [HTTPMethod], [SecurityPrivilegeID]) VALUES("
                                    + item.ID + ",N'"
                                    + item.AreaName + "',N'"
                                    + item.ControllerName + "',N'"
                                    + item.ActionName + "',"
                                    + item.ActionType + ",N'"
                                    + item.HTTPMethod + "',"
                                    + item.SecurityPrivilegeID
                                    + ")\r\n");
                            }
                        }
                        #endregion

                        #region EnumScript after generate all menu
                        if (lstEnum.Count > 0)
                        {
                            file.Write("\r\n//////// Enum \r\n");
                            foreach (var item in lstEnum)
                            {
                                file.Write("\r\n" + item.DescriptionEN + " = " + item.ID + " ,");
                            }
                        }
                        #endregion
                    }
                }
                #endregion
                // The End marker and Flush are only reached when the module lookups did not return
                // early. Close then releases the file for the next request.
                file.Write("\r\n--------------------------End " + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-----------------------------");
                file.Flush();
                file.Close();
            }
            else
            {
                // Edit path: scripts an UPDATE of every editable column, keyed on SystemMenuCode.
                // No privileges are generated when editing.
                file.Write("\r\n--------------------------Start " + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-----------------------------");
                file.Write("\r\nUpdate [dbo].[SystemMenu] Set Name=N'" + model.Name + "',Arabic_Name=N'"
                               + model.Arabic_Name + "',ParentID=" + (model.ParentID.HasValue ? Convert.ToString(model.ParentID.Value) : "null") + ",ControllerName=N'"
                               + model.ControllerName + "',ActionName=N'" + model.ActionName + "',ImageURL='"
                               + ImageURL + "',HTTPMethod=N'" + model.HTTPMethod + "',Sequence="
                               + model.Sequence + ",IsVisible=" + IsVisible + ",ShowInPrivilegePage=" + ShowInPrivilegePage
                               + "\r\n Where  SystemMenuCode= " + model.SystemMenuCode + "\r\nGo\r\n");

                // Module links are scripted as delete-all-then-insert, so running the script
                // replaces the menu's module set instead of merging with it.
                file.Write("delete from [dbo].[SystemMenuModule]\r\n Where  SystemMenuCode =" + model.SystemMenuCode + "\r\nGo\r\n");
                foreach (SystemMenuModuleModel m in model.SystemMenuModules)
                {
                    int SystemModule = systemMenuRepository.SystemMenuModuleCode(m.SystemMenuCode, m.AppModuleCode);
                    // Here each link row uses the code carried on the module entry,
                    // m.SystemMenuCode. The add path uses model.SystemMenuCode instead.
                    file.Write("INSERT[dbo].[SystemMenuModule]( [SystemMenuCode], [AppModuleCode]) VALUES(" + m.SystemMenuCode + "," + m.AppModuleCode + ")\r\n");
                }
                file.Write("\r\n--------------------------End " + DateTime.Now.Date.ToString("yyyy-MM-dd") + "-----------------------------");
                // The edit block has no Flush call, and Close writes out the buffered text.
                file.Close();

            }
        }

        /// <summary>
        /// Security Privilege Menu.
        /// </summary>
        /// <param name="id">System Menu Code.</param>
        /// <returns>Table privileges.</returns>
        public ActionResult SecurityPrivilegeMenu(int id)
        {
            // Viewing and saving a menu's privileges both require the SecurityPrivilages
            // privilege.
            CommonPrivileges commonPrivileges = CommonPrivileges.SecurityPrivilages;
            if (!CheckAuthorization((int)commonPrivileges))
                return View(UnAuthorized);

            SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);

            // The list is loaded by menu code and passed as the view model.
            List<SecurityPrivilegeModel> list = securityRepository.GetPrivilegeByMenuCode(id);
            // The menu code goes to the view through ViewBag, so the posted form can attach it to
            // new privileges.
            ViewBag.SystemMenuCode = id;

            if (Request.IsAjaxRequest())
                return PartialView(list);

            return View(list);
        }

        /// <summary>
        /// JsonFilter binds lstSecPrivilege from a JSON request body as a list of
        /// SecurityPrivilegeModel.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstSecPrivilege", JsonDataType = typeof(List<SecurityPrivilegeModel>))]
        public ActionResult SecurityPrivilegeMenu(List<SecurityPrivilegeModel> lstSecPrivilege)
        {
            CommonPrivileges commonPrivileges = CommonPrivileges.SecurityPrivilages;
            if (!CheckAuthorization((int)commonPrivileges))
                return View(UnAuthorized);
            try
            {
                SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);

                foreach (SecurityPrivilegeModel item in lstSecPrivilege)
                {
                    // An ID above zero marks an existing privilege, which is updated. Zero or a
                    // negative ID is treated as new and added.
                    if (item.ID > 0)
                    {
                        securityRepository.UpdateSecurityPrivilege(item);
                        // Passing false makes the script helper write an UPDATE statement.
                        CreateAndUbdateScriptSecurityPrivilegeText(item, false);
                    }
                    else
                    {
                        securityRepository.AddSecurityPrivilege(item);
                        // Passing true makes the script helper write an INSERT statement with the
                        // privilege's ID as it stands on the item.
                        CreateAndUbdateScriptSecurityPrivilegeText(item, true);
                    }

                }
                bool result;
                string message;
                // OperationResult is read once, after the whole loop, so a single success or
                // failure message covers the batch.
                if (securityRepository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new AjaxResult<bool, string>(result, message));
            }
            catch (Exception ex)
            {
                // Errors are logged under the Database category, and the caller gets the generic
                // error message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save Security Privilege Error", false);
            }

            return Json(new AjaxResult<bool, string>(false, ValidationMessageRes.GeneralError));
        }




        /// <summary>
        /// Appends one statement for a single privilege change to its own yearly script file. When
        /// isupdate is true, which the caller passes for new privileges, an INSERT is written;
        /// otherwise an UPDATE of the two descriptions is written.
        /// </summary>
        private void CreateAndUbdateScriptSecurityPrivilegeText(SecurityPrivilegeModel item, bool isupdate)
        {
            StreamWriter file;
            string PathText = @"\DBScript\CreateUpdateScriptSecurityPrivilege";
            // As with the menu script, the current four-digit year is added to the file name,
            // giving one file per year under DBScript.
            string PathName = PathText + DateTime.Now.Year.ToString() + ".txt";

            if (!System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + PathName))
                file = System.IO.File.CreateText(AppDomain.CurrentDomain.BaseDirectory + PathName);
            else
                file = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + PathName, true);
            // true leads to the INSERT branch, matching the add call above.
            if (isupdate)
            {
                file.Write("\r\nINSERT[dbo].[SecurityPrivilege]([ID], [DescriptionAR], [DescriptionEN], [SystemMenuCode], [PrivilegeType]) VALUES(" + item.ID.ToString() + ",N'" + item.DescriptionAR + "',N'" + item.DescriptionEN + "'," + item.SystemMenuCode.ToString() +
                              "," + item.PrivilegeType.ToString() + ")\r\nGo\r\n");
                file.Close();

            }
            else
            {
                // Only the English and Arabic descriptions are scripted for an update, keyed on
                // ID.
                file.Write("Update [dbo].[SecurityPrivilege] Set  DescriptionEN = N'" + item.DescriptionEN + "', DescriptionAR = N'" + item.DescriptionAR + "'" +
                    "\r\n Where  ID =" + item.ID.ToString() + "\r\nGo\r\n");
                file.Close();
            }
        }

        /// <summary>
        /// Returns the menus of several modules, plus the next free sequence number, for the menu
        /// form.
        /// </summary>
        public JsonResult GetSystemMenuByAppModuel(List<int> appModuleCodes)
        {

            SystemMenuRepository systemMenuRepository = new SystemMenuRepository(ConnectionString, CurrentLanguage);
            // When module 18 is among the requested codes, an extra list holding the
            // GeneralLedgerReportBuilder menu code is passed. Otherwise null is passed.
            List<SystemMenuModel> lstSystemMenu = systemMenuRepository.GetSystemMenuByModuelDetails(appModuleCodes,
                appModuleCodes.Contains(18) ? new List<int> { (int)SystemMenus.GeneralLedgerReportBuilder } :
                null);
            // Max over a nullable Sequence ignores nulls and yields null for an empty list, so the
            // result is 1 when there are no menus. For sequences 3, null and 7 it is 8.
            int sequence = lstSystemMenu.Max(p => p.Sequence).GetValueOrDefault() + 1;
            return Json(new { lstSystemMenu = lstSystemMenu, Sequence = sequence }, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Single-module version of the lookup above. It applies the same extra
        /// GeneralLedgerReportBuilder list for module 18 and returns no sequence.
        /// </summary>
        public JsonResult GetSystemMenuByAppModule(int appModuleCode)
        {
            SystemMenuRepository systemMenuRepository = new SystemMenuRepository(ConnectionString, CurrentLanguage);

            List<SystemMenuModel> lstSystemMenu = systemMenuRepository.GetSystemMenuByModuelDetails(new List<int> { appModuleCode }
            , appModuleCode == 18 ? new List<int> { (int)SystemMenus.GeneralLedgerReportBuilder } :
            null);
            return Json(lstSystemMenu, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the privileges linked to one menu as JSON.
        /// </summary>
        public JsonResult GetSecurityPrivilegesBySystemMenuCode(int systemMenuCode)
        {
            SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);

            List<SecurityPrivilegeModel> lstSecurityPrivilegeModel =
                securityRepository.GetSecurityPrivilegesBySystemMenuCode(systemMenuCode);
            return Json(lstSecurityPrivilegeModel, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the full menu list from GetSystemMenuDetails as JSON.
        /// </summary>
        public JsonResult GetSystemMenus()
        {
            SystemMenuRepository systemMenuRepository = new SystemMenuRepository(ConnectionString, CurrentLanguage);

            List<SystemMenuModel> lstSystemMenu = systemMenuRepository.GetSystemMenuDetails();
            return Json(lstSystemMenu, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult GetSequence(int parentID)
        {
            SystemMenuRepository systemMenuRepository = new SystemMenuRepository(ConnectionString, CurrentLanguage);

            // The next sequence under a parent is whatever the repository returns plus one. For
            // example, 4 becomes 5.
            int sequence = systemMenuRepository.GetSequence(parentID);
            int returnSequence = sequence + 1;
            return Json(returnSequence, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Shows the generation form, as a partial view for AJAX requests.
        /// </summary>
        public ActionResult GenerateSecurityPrivilegeActionsApi()
        {
            if (Request.IsAjaxRequest())
                return PartialView();

            return View();
        }

        [HttpPost]
        public ActionResult GenerateSecurityPrivilegeActionsApi(int systemMenueCode, string controllerName)
        {
            // A zero menu code or an empty controller name returns a failure message, and no
            // repository work is done.
            if (systemMenueCode == 0 || string.IsNullOrEmpty(controllerName))
                return Json(new AjaxResult<bool, string>(false, SystemMenuRes.MsgEnterSystemMEnuAndController));

            SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
            SecurityPrivilegeActionsApiRepository securityPrivilegeActionsApiRepository = new SecurityPrivilegeActionsApiRepository(ConnectionString, CurrentLanguage);

            int count = 0;

            // Loads the menu's privileges. The response then reports success with the count
            // formatted into the MsgScriptAddSuccess message.
            List<SecurityPrivilegeModel> lstSecurityPrivilege = securityRepository.GetPrivilegeByMenuCode(systemMenueCode);

            return Json(new AjaxResult<bool, string>(true, string.Format(SystemMenuRes.MsgScriptAddSuccess, count))); ;
        }

        public JsonResult GetSystemMenuByListModuelDetails()
        {
            // Combines the WorkFlow module code with module 16 into one list for the repository
            // call.
            int AppModuleCode = (int)AppModule.WorkFlow;
            int AppModuleCode2 = 16;
            List<int> lst = new List<int>();
            lst.Add(AppModuleCode);
            lst.Add(AppModuleCode2);

            SystemMenuRepository systemMenuRepository = new SystemMenuRepository(ConnectionString, CurrentLanguage);
            // Returns the menus for both modules as a single JSON list.
            List<SystemMenuModel> lstSystemMenu = systemMenuRepository.GetSystemMenuByListModuelDetails(lst);
            return Json(lstSystemMenu, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAuthorizedSystemMenus(string filter)
        {
            SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
            // Only menus the current user is authorized for, filtered by the given text, are
            // returned.
            List<SystemMenuModel> lstSystemMenu = securityRepository.GetSystemMenusForBoard(CurrentUser.UserCode, filter);
            return Json(lstSystemMenu, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAuthorizedSystemMenuUrl(int systemMenuCode)
        {
            SecurityRepository securityRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
            SystemMenuModel systemMenuModel = securityRepository.GetSystemMenu(CurrentUser.UserCode, systemMenuCode);
            // Builds an application-relative path from the menu's controller and action.
            // Url.Content resolves the leading ~ to the site root, so Invoice/Index becomes
            // /Invoice/Index under the app path.
            return Json(Url.Content("~/" + systemMenuModel.ControllerName + "/" + systemMenuModel.ActionName), JsonRequestBehavior.AllowGet);
        }
    }
}
