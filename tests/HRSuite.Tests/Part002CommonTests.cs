using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ERPWeb.Controllers;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The shared JSON actions of 002 (CommonController) that answer without SQL Server.</summary>
    [Collection("HttpContext")]
    public class Part002CommonTests
    {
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
    }
}
