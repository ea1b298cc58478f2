/*
 * Lists the users currently signed in on the operator's selected branch and lets the operator mark
 * a session as logged out. Both actions work on the shared dictionary from OnlineUsersHelper,
 * whose keys have the form userCode_sessionId. The read action filters that dictionary and adds
 * user details to it. LogOutOnline overwrites one entry with a model whose Status is false and
 * stores the dictionary back.
 */
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.IdentityModel.Tokens;
using Models.Base;
using Models.Common;
using Models.Common.Resources;
using Models.SSTWebClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using static Models.Base.Resources.ValidationMessageRes;


namespace ERPWeb.Controllers
{
    public class UsersOnlineController : BaseController
    {
        #region List

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)CommonPrivileges.OnlineUsers})]
        public ActionResult Index()
        {
            return View();
        }


        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)CommonPrivileges.OnlineUsers})]
        public ActionResult UsersOnline_Read([DataSourceRequest]DataSourceRequest request)
        {
            var onlineUsers = OnlineUsersHelper.GetOnlineUsers();
            // Only entries with Status true are kept, so sessions flagged by LogOutOnline drop out
            // of the grid even though their keys stay in the dictionary.
            var onlineUserCodes = onlineUsers.Where(x => x.Value.Status == true).Select(u => u.Key).ToList();
            List<OnlineUsersModel> mainList = new List<OnlineUsersModel>();
            SecurityUserRepository userRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            foreach (var key in onlineUserCodes)
            {
                OnlineUsersModel model = onlineUsers.Where(x => x.Key == key).Select(u => u.Value).FirstOrDefault();     
                // Sessions on other branches are skipped, so operators see only the users signed
                // in to the branch they have selected.
                if(model.SelectedBranchId == CurrentUser.SelectedBranchId)
                {
                    // Example: key "15_abc" gives user code 15 and session id "abc". Only the text
                    // between the first and second underscore becomes UserSessionID.
                    var userCode = Convert.ToInt32(key.Split('_')[0]);
                    var user = userRepo.GetById(userCode);
                    model.UserSessionID = key.Split('_')[1];
                    model.SecurityUserCode = userCode;
                    model.UserName = user.UserName;
                    model.Arabic_Name = user.Arabic_Name;
                    model.Name = user.Name;
                    model.EmployeeCode = user.EmployeeCode;
                    mainList.Add(model);
                }
            }           

            return Json(mainList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

 


        [HttpPost]
        public ActionResult LogOutOnline(int securityUserCode,string userSessionID)
        {
            try
            {
                // The replacement entry carries only status, branch and session id. The read
                // action never shows it, because its Status is false.
                OnlineUsersModel model = new OnlineUsersModel();
                model.Status = false;
                model.SelectedBranchId = CurrentUser.SelectedBranchId;
                model.UserSessionID = userSessionID;
                var Users = OnlineUsersHelper.GetOnlineUsers();
                string userName = securityUserCode.ToString() + "_" + userSessionID;
                // An unknown key changes nothing, yet the action still reports success.
                if (Users.ContainsKey(userName))
                {
                    Users[userName] = model;
                    OnlineUsersHelper.SetOnlineUsers(Users);
                }

                return Json(new { success = true, msg = LogOutSuccessfullyMsg });
            }
            catch(Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Users Online Error", false);
            }
            return Json(new { success = false, msg = GeneralError });

        }
        #endregion
    }
}
