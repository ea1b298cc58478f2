using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The screens' menus of the first data (database/SSTBranch/RootData.Menus.sql) as admin meets them: the layout's list of
    /// his menus and the address of one (SystemMenuController), a default page and a favourite chosen in his settings, the
    /// home page opening that default page at the next sign-in, and a page of an unlicensed module (Recruitment) staying shut.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002MenusTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        /// <summary>The controller with admin in the session (his default page as a sign-in loads it), the modules' licences as the sign-in reads them.</summary>
        private static T Open<T>(T controller, int? defaultMenuCode = null) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = 1, DefaultMenuCode = defaultMenuCode,
                SelectedBranch = new BranchModel { BranchFolder = "~/App_Data/Branch1" }, UserPrivileges = Enumerable.Range(1, 60000).ToList() };
            var settings = SignedIn.Utc;
            using (var connection = new SqlConnection(Branch))
                settings.ModulesLicenses = connection.Query("SELECT AppModuleCode, IsLicensed FROM AppModule").ToDictionary(m => (SystemModules)(int)m.AppModuleCode, m => (bool)m.IsLicensed);
            SignedIn.Begin("menus", user, Branch, new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Home", "", new StringWriter())), settings);
            return SignedIn.Open(controller, new RouteCollection());
        }

        [Fact]
        public void AdminOpensHisMenus_AndHisDefaultPageAtTheNextSignIn() => SiteDomain.Run("erpweb-menus", typeof(Part002MenusTests), nameof(MenusInSite));

        private static void MenusInSite()
        {
            var cities = Assert.Single((List<SystemMenuModel>)((JsonResult)Open(new SystemMenuController()).GetAuthorizedSystemMenus("citi")).Data);
            Assert.Equal("/BasicData/City/Index", ((JsonResult)Open(new SystemMenuController()).GetAuthorizedSystemMenuUrl(cities.SystemMenuCode.Value)).Data);
            try
            {
                var chosen = new UserSettingsModel { DefaultMenuCode = cities.SystemMenuCode };
                chosen.UserFavoriteMenus.Add(new SecurityUserFavoriteMenuModel { SystemMenuCode = (int)SystemMenus.LoanRequest, IsSelected = true });
                JsonAnswer.Answer(true, Open(new HomeController()).UserSettings(chosen));

                var form = (UserSettingsModel)((ViewResult)Open(new HomeController()).UserSettings()).Model;
                Assert.Equal(cities.SystemMenuCode, form.DefaultMenuCode);
                Assert.True(form.UserFavoriteMenus.Single(p => p.SystemMenuCode == (int)SystemMenus.LoanRequest).IsSelected);

                var home = Assert.IsType<RedirectToRouteResult>(Open(new HomeController(), form.DefaultMenuCode).Index(null));
                Assert.Equal("BasicData/City/Index", home.RouteValues["area"] + "/" + home.RouteValues["controller"] + "/" + home.RouteValues["action"]);

                // a page filed under Recruitment, a module the licence check knows and no licence grants: the profile opens instead
                home = Assert.IsType<RedirectToRouteResult>(Open(new HomeController(), (int)SystemMenus.RecruitmentOfferedPositions).Index(null));
                Assert.Equal("MyProfile", home.RouteValues["action"]);
            }
            finally
            {
                Open(new HomeController()).UserSettings(new UserSettingsModel());
            }
        }
    }
}
