using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.Attendance.Services;
using ERPWeb.Areas.Personal.Services;
using Kendo.Mvc.UI;
using Models.Attendance.Policy;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;
using SST.Integration;
using Xunit;
using AttendanceControllers = ERPWeb.Areas.Attendance.Controllers;
using PersonalControllers = ERPWeb.Areas.Personal.Controllers;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The Personal and Attendance areas of 002, called as MVC calls them with a signed-in user in the session; the
    /// personnel, ERP and main web APIs are a listener on 127.0.0.1 (no SQL Server here).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002PersonalTests
    {
        private static LoggedUser User(string apiUrl, params int[] privileges)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() };
            foreach (ClientApi api in new[] { ClientApi.Personal, ClientApi.ERP, ClientApi.MainAPI })
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)api, ApiUrl = apiUrl, IsActive = true });
            return user;
        }

        /// <summary>Answers one request with the body given and hands back the method, path and posted body.</summary>
        private static async Task<(string Method, string Path, string Body)> Serve(HttpListener listener, string body)
        {
            var context = await listener.GetContextAsync().ConfigureAwait(false);
            string posted;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) posted = reader.ReadToEnd();
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            return (context.Request.HttpMethod, context.Request.Url.AbsolutePath, posted);
        }

        [Fact]
        public void NationalitySaveNeedsItsPrivilegeAndAValidForm()
        {
            var service = new ApiPersonalService(new IntegrationManager());
            var refused = Open(new PersonalControllers.NationalityController(service), User("http://127.0.0.1:1/")).Save(new NationalityModel()).Result;
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var controller = Open(new PersonalControllers.NationalityController(service), User("http://127.0.0.1:1/", (int)PersonalPrivileges.NationalitySavePrivilegeCode));
            controller.ModelState.AddModelError("Name", "Name is required");
            var data = Assert.IsType<JsonResult>(controller.Save(new NationalityModel()).Result).Data;
            Assert.Equal(false, Member(data, "valid"));
        }

        [Fact]
        public void PersonalListsAreReadFromThePersonnelApiAndCitiesAddOrEditByTheirCode()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var service = new ApiPersonalService(new IntegrationManager());

                var served = Serve(listener, "{\"Items\":[{\"NationalityCode\":1},{\"NationalityCode\":2}],\"Count\":9}");
                var read = Open(new PersonalControllers.NationalityController(service), User(prefix))
                    .Nationality_Read(new DataSourceRequest { Page = 1, PageSize = 2 }, new QuickSearchModel()).Result;
                Assert.Equal("POST /Nationality/GetNationalitySearch", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(9, Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(read).Data).Total);

                var user = User(prefix, (int)PersonalPrivileges.citySaveRequest);
                served = Serve(listener, "{\"CityCode\":3}");
                var added = Open(new PersonalControllers.BasicData.CitiesController(service), user).Save(new CitiesModel { Name = "Cairo" }).Result;
                Assert.Equal("POST /Cities", served.Result.Method + " " + served.Result.Path);
                Assert.IsType<JsonResult>(added);

                served = Serve(listener, "{\"CityCode\":3}");
                Open(new PersonalControllers.BasicData.CitiesController(service), user).Save(new CitiesModel { CityCode = 3, Name = "Cairo" }).Wait();
                Assert.Equal("PUT /Cities/3", served.Result.Method + " " + served.Result.Path);
            }
        }

        [Fact]
        public void ComeEarlyPolicyOfOneAttendanceTimeClearsTheOtherTimesBeforeItIsSent()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = Serve(listener, "{\"PolicyCode\":4}");
                var model = new PolicyComeEarlyModel { SelectFirstTimeAttendance = true, SecondThereIsAMaximum = true, ThirdMaximumInDay = 30, ThirdIsAddToOverTime = true };
                var controller = Open(new AttendanceControllers.PolicyComeEarlyController(new PolicyService(new IntegrationManager())), User(prefix));
                var data = Assert.IsType<JsonResult>(controller.Save(model).Result).Data;

                Assert.Equal(true, Member(data, "success"));
                Assert.Equal("POST /PolicyComeEarly", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(1, model.Policy.SplitShiftsCount);
                Assert.False(model.SecondThereIsAMaximum);
                Assert.Null(model.ThirdMaximumInDay);
                Assert.Contains("\"ThirdIsAddToOverTime\":false", served.Result.Body);
            }
        }

        [Fact]
        public void HolidayOverARangeIsSentAsOneRecordADay()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = Serve(listener, "[]");
                var model = new Models.Attendance.HolidaysMapModel { Name = "Eid", FromDate = new DateTime(2026, 3, 20), ToDate = new DateTime(2026, 3, 22), Year = 2026 };
                var controller = Open(new AttendanceControllers.HolidaysMapController(new ApiAttendanceService(new IntegrationManager())), User(prefix));
                controller.Save(model).Wait();

                Assert.Equal("POST /HolidaysMap/AddHolidaysMapList", served.Result.Method + " " + served.Result.Path);
                var days = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Attendance.HolidaysMapModel>>(served.Result.Body);
                Assert.Equal(new[] { 20, 21, 22 }, days.ConvertAll(d => d.HolidayDate.Value.Day).ToArray());
            }
        }

        [Fact]
        public void AnEditedHolidayDaySendsTheHijriDateOfItsNewDay()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = Serve(listener, "{\"Serial\":4}");
                var day = new DateTime(2026, 3, 20);
                var model = new HolidaysMapModel { Serial = 4, DayDate = day, DayDateHijri = "1447/01/01", Name = "Eid" };
                Open(new PersonalControllers.HolidaysMapController(new ApiPersonalService(new IntegrationManager())), User(prefix, 4022)).Save(model).Wait();

                Assert.Equal("PUT /HolidaysMap/4", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(ERPWeb.Helper.DateUtilities.ConvertDateToHijri(day), Newtonsoft.Json.JsonConvert.DeserializeObject<HolidaysMapModel>(served.Result.Body).DayDateHijri);
            }
        }

        [Fact]
        public void WorkSettingsOpenOnlyForASystemUser()
        {
            var result = Open(new AttendanceControllers.SystemConfigController(), User("http://127.0.0.1:1/", 1264)).Index();
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(result).ViewName);
        }
        [Fact]
        public void EmployeeGroupsAndOwnAttendanceRegistrationRefuseWithoutTheirPrivilegeOrAValidForm()
        {
            var refused = Open(new PersonalControllers.EmployeeGroupController(), User("http://127.0.0.1:1/", (int)PersonalPrivileges.EmployeeGroup)).Save(new EmployeeGroupModel());
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var groups = Open(new PersonalControllers.EmployeeGroupController(), User("http://127.0.0.1:1/", (int)PersonalPrivileges.EmployeeGroupAdd));
            groups.ModelState.AddModelError("Name", "Name is required");
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(groups.Save(new EmployeeGroupModel())).Data, "Status"));

            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new AttendanceControllers.AttendanceLeavingRegistrationController(), User("http://127.0.0.1:1/", 13099)).Save()).ViewName);
            var registration = Open(new AttendanceControllers.AttendanceLeavingRegistrationController(), User("http://127.0.0.1:1/", 13100));
            registration.ModelState.AddModelError("InOut", "In or out is required");
            Assert.Equal(false, Member(Assert.IsType<JsonResult>(registration.Save(new Models.Attendance.TimeCheckInOutPureDataModel())).Data, "Success"));
        }
    }
}
