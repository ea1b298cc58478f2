using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Security;
using BLL.Base;
using ERPWeb.Helper;
using ERPWeb.IntegrationService;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using SSTWebClients;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// The users' way in (~/login/): the client's branch comes from the application database, the user is checked by the
    /// client's authentication API, and the session gets the user, the branch connections, the API token, the refreshed
    /// licences and the branch settings.
    /// </summary>
    public class LoginController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            FormsAuthentication.SignOut();
            return View(new LoggedUser());
        }

        [HttpPost]
        [AllowAnonymous]
        public async Task<ActionResult> Index(LoggedUser loginUser)
        {
            if (!ModelState.IsValid)
                return View(loginUser);

            try
            {
                ErpClientRepository clientRepository = new ErpClientRepository(AppConnectionString);
                ClientModel client = clientRepository.GetClientByCode(ClientCode, false);
                var branches = clientRepository.GetBranchListByClientCode(ClientCode);
                BranchModel branch = branches.FirstOrDefault(p => p.BranchId == loginUser.SelectedBranchId) ?? branches.FirstOrDefault();
                if (client?.ClientCode == null || branch == null)
                {
                    ModelState.AddModelError(string.Empty, ValidationMessageRes.MsgInvalidUserNameOrPassword);
                    return View(loginUser);
                }

                loginUser.SelectedBranch = branch;
                string authenticationApi = client.GetApiByKey(ClientApi.Authentication);
                var apiService = new ApiService();
                // Waited for on the request's thread: Mono keeps HttpContext.Current (the sign-in cookie, the form's view) in no
                // continuation after an await.
                var response = apiService.Login(loginUser, authenticationApi + "/" + ApiEndPoints.ApiLogin).GetAwaiter().GetResult();
                LoggedUser user = response?.Response;
                if (response == null || !response.IsSucceded || user == null || user.UserCode == 0)
                {
                    ModelState.AddModelError(string.Empty, ValidationMessageRes.MsgInvalidUserNameOrPassword);
                    return View(loginUser);
                }

                user.SelectedBranch = branch;
                user.SelectedBranchId = branch.BranchId.GetValueOrDefault();
                user.Client = client;
                Session["LoggedUser"] = user;
                Session["BranchAppConnection"] = branch.BranchAppConnection;
                Session["BranchLogConnection"] = branch.BranchLogConnection;
                if (!string.IsNullOrEmpty(branch.PayrollDataBaseName))
                    Session["PayrollAppConnection"] = new SqlConnectionStringBuilder(branch.BranchAppConnection) { DataSource = branch.PayrollServerName, InitialCatalog = branch.PayrollDataBaseName }.ConnectionString;

                var token = apiService.GetUserApiToken(user.UserCode, client.ClientCode.GetValueOrDefault(), authenticationApi + "/" + ApiEndPoints.ApiAuthentication).GetAwaiter().GetResult();
                Session["Token"] = token?.Response;

                UpdateClientLicenses(branch.BranchAppConnection, branch.BranchId.GetValueOrDefault());
                GetAppSettings(branch);

                FormsAuthentication.SetAuthCookie(user.UserName, loginUser.RememberMe);
                return RedirectToAction("Index", "Home");
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog($"Error on Check Login : {ex} with user name {loginUser.UserName}", LogInterface.LogCategory.Error, "Login", true);
                ModelState.AddModelError(string.Empty, ValidationMessageRes.GeneralError);
                return View(loginUser);
            }
        }

        public ActionResult SignOut()
        {
            if (CurrentUser != null)
            {
                var onlineUsers = OnlineUsersHelper.GetOnlineUsers();
                if (onlineUsers.Remove($"{CurrentUser.UserCode}_{Session.SessionID}"))
                    OnlineUsersHelper.SetOnlineUsers(onlineUsers);
            }
            Session.Clear();
            Session.Abandon();
            FormsAuthentication.SignOut();
            return Redirect(CommonHelper.LoginUrl);
        }
    }
}
