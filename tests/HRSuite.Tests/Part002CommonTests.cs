using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Models.Personal;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The shared JSON actions of 002 (CommonController) that answer without SQL Server, and the site's report service
    /// (ReportsController) on the SQL Server replacement.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002CommonTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static CommonController Open()
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            HttpContext.Current = context;
            var controller = new CommonController();
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        [Fact]
        public void HijriDateConvertsBackToTheSameGregorianDateForTheScript()
        {
            var controller = Open();
            string hijri = (string)controller.ConvertGregorainToHijriDate("03/11/2024").Data;
            Assert.Equal("1445/09/01", hijri);
            Assert.Equal("03/11/2024", (string)controller.ConvertHijriToGregorainDate(hijri).Data);
        }

        /// <summary>Another user's employee (admin's, employee 1) is read only by a user who holds that employee among his own.</summary>
        [Fact]
        public void AnotherUsersEmployeeIsReadOnlyByAUserHoldingThatEmployee()
        {
            Func<int, List<EmployeeModel>> read = employee =>
            {
                SignedIn.Begin("common", new LoggedUser { UserCode = 7, EmployeeCode = 2, UserEmployees = new List<int> { employee } }, Branch);
                return (List<EmployeeModel>)SignedIn.Open(new CommonController()).GetCurrentUser(1).Data;
            };
            Assert.Empty(read(2));
            Assert.Equal(1, Assert.Single(read(1)).EmployeeCode);
        }

        /// <summary>
        /// The site's report service (its resolver MyResolver) in an application domain rooted at the site (the report definition
        /// is read from the site's folder), admin signed in: a report of the locations whose select command ends in WHERE, asked
        /// for with "column=value" after its name, lists the location holding that value, its name as well as its code, and so
        /// does its subreport.
        /// </summary>
        [Fact]
        public void AReportAskedForWithAColumnAndAValueListsTheRowsHoldingThatValue_ANameAsWellAsACode() =>
            SiteDomain.Run("erpweb-reports", typeof(Part002CommonTests), nameof(AReportAskedForWithAColumnAndAValueListsTheRowsHoldingThatValueInSite));

        private static void AReportAskedForWithAColumnAndAValueListsTheRowsHoldingThatValueInSite()
        {
            var admin = new LoggedUser { UserCode = 1, UserName = "admin", LocationCode = 1, SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch } };
            SignedIn.Begin("reports", admin, Branch, new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Reports", "", new StringWriter())));
            string folder = "App_Data/Branch1/Temp/" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/" + folder));
            File.WriteAllText(HttpContext.Current.Server.MapPath("~/" + folder + "/Locations.trdx"), "<Report Name=\"Locations\" DataSource=\"rows\"><DataSources>" +
                "<SqlDataSource Name=\"rows\" SelectCommand=\"SELECT LocationCode, Name FROM Location WHERE \" /></DataSources><Items><DetailSection Name=\"detail\"><Items>" +
                "<SubReport Name=\"main\"><ReportSource><UriReportSource Uri=\"LocationIsMain.trdx\" /></ReportSource></SubReport></Items></DetailSection></Items></Report>");
            File.WriteAllText(HttpContext.Current.Server.MapPath("~/" + folder + "/LocationIsMain.trdx"), "<Report Name=\"Main or not\" DataSource=\"rows\"><DataSources>" +
                "<SqlDataSource Name=\"rows\" SelectCommand=\"SELECT IsMain, Name FROM Location WHERE \" /></DataSources></Report>");
            try
            {
                Func<string, string> pdf = filter =>
                    Encoding.ASCII.GetString(new ReportsController().Get(folder + "/Locations.trdx?" + filter).Content.ReadAsByteArrayAsync().Result);
                Assert.Contains("1 | Main location", pdf("LocationCode=1"));
                // after a "$" the subreports are asked for the same rows
                foreach (var filter in new[] { "LocationCode=1$", "Name=Main location$" })
                {
                    Assert.Contains("1 | Main location", pdf(filter));
                    Assert.Contains("True | Main location", pdf(filter));
                }
            }
            finally
            {
                Directory.Delete(HttpContext.Current.Server.MapPath("~/" + folder), true);
            }
        }
    }
}
