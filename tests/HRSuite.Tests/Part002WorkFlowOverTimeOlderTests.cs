using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's older overtime screens on the SQL Server replacement, the user admin (employee 1) in the session: an overtime request is
    /// filed through OverTimeRequestController and signed on its track's one step (admin) through OverTimeRequestSignatureController
    /// to its final state; a group overtime request is filed through OverTimeSymphonyRequestController for the built signature screen.
    /// Each run asks for a day of its own, far ahead, so that the one-request-a-day rule meets only the run's own requests.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowOverTimeOlderTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly DateTime Day = DateTime.Today.AddDays(400 + new Random().Next(50000));

        static Part002WorkFlowOverTimeOlderTests()
        {
            // Signature rows that name no request (other tests count waiting signatures on made-up request numbers) would be taken
            // for the later steps of a new request with that number.
            Sql("DELETE FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId NOT IN (SELECT OverTimeRequestId FROM WF_OverTimeRequest)");
        }

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser
            {
                UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = 1, SelectedBranchId = 1, UserEmployees = new List<int> { 1 },
                UserPrivileges = Enumerable.Range(1, 60000).ToList(), Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel { BranchId = 1, Name = "Main", BranchAppConnection = Branch }
            };
            SignedIn.Begin("overtime", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        /// <summary>The form as its Save page fills it for admin, with the times and the figures the page works out.</summary>
        private static OverTimeRequestModel Filled(DateTime day, string from, string to)
        {
            var model = (OverTimeRequestModel)Assert.IsType<PartialViewResult>(Open(new OverTimeRequestController()).Save(null, false)).Model;
            model.RequestDate = day;
            model.TimeFrom = TimeSpan.Parse(from);
            model.TimeTo = TimeSpan.Parse(to);
            model.OvertimeTypeCode = 2;
            model.Factor = 1.5;
            model.MinutesCount = (model.TimeTo - model.TimeFrom).TotalMinutes;
            model.HoursCount = model.MinutesCount / 60;
            model.HoursCountAfterFactor = model.HoursCount * 1.5;
            model.MinutesCountAfterFactor = model.MinutesCount * 1.5;
            return model;
        }

        private static OverTimeRequestModel Filed(DateTime day)
        {
            var requests = (IEnumerable<OverTimeRequestModel>)((DataSourceResult)Assert.IsType<JsonResult>(
                Open(new OverTimeRequestController()).OverTimeRequest_Read(new DataSourceRequest { Page = 1, PageSize = 100000 }, new RequestSearch())).Data).Data;
            return requests.Single(r => r.RequestDate == day);
        }

        /// <summary>
        /// admin's reply on the request's waiting signature, found in the signature screen's list. The screen's save builds the notices'
        /// link through EncryptionManager, whose key a test host cannot read (the site reads it): the reply is saved by the repository
        /// the screen's save calls.
        /// </summary>
        private static void Sign(OverTimeRequestModel request, byte reply)
        {
            var waiting = (List<OverTimeRequestModel>)((DataSourceResult)Assert.IsType<JsonResult>(Open(new OverTimeRequestSignatureController())
                .OverTimeRequest_Read(new DataSourceRequest { Page = 1, PageSize = 100000 }, new RequestSearch(), true)).Data).Data;
            var row = waiting.Single(r => r.OverTimeRequestId == request.OverTimeRequestId);
            var repository = new BLL.WorkFlow.OverTimeRequestSignatureRepository(Branch, Languages.English);
            Assert.Equal(0, repository.SaveSignature(new OverTimeRequestSignatureModel { OverTimeRequestSignatureId = (int)row.OverTimeRequestSignatureId,
                OverTimeRequestId = row.OverTimeRequestId.Value, Approved = reply, Turn = 1, UserId = 1, SignatureDate = DateTime.Now }, out long next, out int step));
            Assert.Equal(1, repository.OperationResult);
        }

        [Fact]
        public void AnOvertimeRequestIsFiledWithItsFiguresAndApprovedOnItsTrack_AndASecondOneThatDayIsRefused()
        {
            var form = Filled(Day, "17:00", "19:30");
            Assert.Equal(true, Field(Open(new OverTimeRequestController()).ValidateOverTimeRequest(form), "success"));
            Assert.Equal(true, Field(Open(new OverTimeRequestController()).Save(form), "success"));

            var filed = Filed(Day);
            Assert.Equal(2.5, filed.HoursCount);
            Assert.Equal(3.75, filed.HoursCountAfterFactor);
            Assert.Equal((byte)0, filed.DepartmentApproval);
            Assert.Equal(1, Sql("SELECT COUNT(1) FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId = @OverTimeRequestId AND UserId = 1 AND Turn = 0", filed));

            // One request a day (WFOverTimeCountPerDay): an overlapping one is refused, as is any other that day.
            Assert.Equal(false, Field(Open(new OverTimeRequestController()).ValidateOverTimeRequest(Filled(Day, "18:00", "20:00")), "success"));
            Assert.Equal(false, Field(Open(new OverTimeRequestController()).ValidateOverTimeRequest(Filled(Day, "21:00", "22:00")), "success"));

            Sign(filed, 1);
            Assert.Equal(1, Sql("SELECT DepartmentApproval FROM WF_OverTimeRequest WHERE OverTimeRequestId = @OverTimeRequestId", filed));
            Assert.Equal(false, Field(Open(new OverTimeRequestController()).Delete(filed.OverTimeRequestId.Value), "success"));
        }

        [Fact]
        public void ARefusedOvertimeRequestEndsRefused_AndAnUnsignedOneIsDeletedWithItsSignatures()
        {
            var refusedDay = Day.AddDays(1);
            Assert.Equal(true, Field(Open(new OverTimeRequestController()).Save(Filled(refusedDay, "08:00", "09:00")), "success"));
            var refused = Filed(refusedDay);
            Sign(refused, 2);
            Assert.Equal(2, Sql("SELECT DepartmentApproval FROM WF_OverTimeRequest WHERE OverTimeRequestId = @OverTimeRequestId", refused));

            var deletedDay = Day.AddDays(2);
            Assert.Equal(true, Field(Open(new OverTimeRequestController()).Save(Filled(deletedDay, "08:00", "09:00")), "success"));
            var deleted = Filed(deletedDay);
            Assert.Equal(true, Field(Open(new OverTimeRequestController()).Delete(deleted.OverTimeRequestId.Value), "success"));
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM WF_OverTimeRequestSignature WHERE OverTimeRequestId = @OverTimeRequestId", deleted));
        }

        [Fact]
        public void AnEmployeesHourlyRateIsSentOnlyToAUserWhoMaySeeHisCost()
        {
            // admin's session holds no employee of full option: employee 1's rate is not sent
            Assert.Null(Field(Open(new OverTimeRequestController()).GetEmployeeInfo(1), "OneHourSalary"));
            Assert.Null(Field(Open(new OverTimeRequestController()).GetEmployeeTrackOverTimeHoursCount(1), "OneHourSalary"));
            Sql("UPDATE ConfigParameter SET ConfigValue = N'true' WHERE ConfigKey = N'WFCanShowCost'");
            try
            {
                // with the cost shown and employee 1 of full option, his 12500 a month over 30 days of 8 hours
                var controller = Open(new OverTimeRequestController());
                ((LoggedUser)HttpContext.Current.Session["LoggedUser"]).UserEmployeesFullOption.Add(1);
                Assert.Equal(12500.0 / 30 / 8, Field(controller.GetEmployeeInfo(1), "OneHourSalary"));
                Assert.Equal(12500.0 / 30 / 8, Field(controller.GetEmployeeTrackOverTimeHoursCount(1), "OneHourSalary"));
            }
            finally
            {
                Sql("UPDATE ConfigParameter SET ConfigValue = N'false' WHERE ConfigKey = N'WFCanShowCost'");
            }
        }

        [Fact]
        public void RequestsKeptToTheOpenPeriodMayFallOnItsFirstAndLastDays()
        {
            // an employee of no request, so that only the period's check can refuse the days
            var periods = new BLL.WorkFlow.OvertimeTypeRepository(Branch, Languages.English);
            int year = periods.GetClosingYear();
            var first = new DateTime(year, periods.GetClosingMonth(year), Sql("SELECT ConfigValue FROM ConfigParameter WHERE ConfigKey = N'WFStartPeriodTransaction'"));
            Func<DateTime, ActionResult> validate = day =>
            {
                var form = Filled(day, "17:00", "18:00");
                form.EmployeeId = 800000 + new Random().Next(99999);
                return Open(new OverTimeRequestController()).ValidateOverTimeRequest(form);
            };
            Sql("UPDATE ConfigParameter SET ConfigValue = N'true' WHERE ConfigKey = N'WFDependsOnTheMonthOfClosure'");
            try
            {
                Assert.Equal(WFCommonRes.MsgRequestDateNotValid, Field(validate(first.AddDays(-1)), "message"));
                Assert.Equal(true, Field(validate(first), "success"));
                Assert.Equal(true, Field(validate(first.AddMonths(1).AddDays(-1)), "success"));
            }
            finally
            {
                Sql("UPDATE ConfigParameter SET ConfigValue = N'false' WHERE ConfigKey = N'WFDependsOnTheMonthOfClosure'");
            }
        }

        [Fact]
        public void ARequestFromThePeriodsStartDayOnIsFiledInTheNextMonthsPeriod()
        {
            // With WFStartPeriodTransaction 21 the 21st is in the next month's payroll period and the 20th in its own; with the
            // start day 1 every day is in its own month's.
            var month = new DateTime(Day.Year, Day.Month, 1).AddMonths(3);
            Func<DateTime, int> filed = day =>
            {
                Assert.Equal(true, Field(Open(new OverTimeRequestController()).Save(Filled(day, "17:00", "18:00")), "success"));
                return Sql("SELECT PYear * 100 + Period FROM WF_OverTimeRequest WHERE OverTimeRequestId = " +
                    "(SELECT MAX(OverTimeRequestId) FROM WF_OverTimeRequest WHERE EmployeeId = 1 AND RequestDate = @day)", new { day });
            };
            Assert.Equal(month.Year * 100 + month.Month, filed(month.AddDays(14)));
            Sql("UPDATE ConfigParameter SET ConfigValue = N'21' WHERE ConfigKey = N'WFStartPeriodTransaction'");
            try
            {
                Assert.Equal(month.Year * 100 + month.Month, filed(month.AddDays(19)));
                Assert.Equal(month.AddMonths(1).Year * 100 + month.AddMonths(1).Month, filed(month.AddDays(20)));
            }
            finally
            {
                Sql("UPDATE ConfigParameter SET ConfigValue = N'1' WHERE ConfigKey = N'WFStartPeriodTransaction'");
            }
        }

        [Fact]
        public void AGroupOvertimeRequestIsFiledForTheSignatureScreen_AndTheEmployeeIsNotAskedForTwiceThatDay()
        {
            var day = Day.AddDays(3);
            var model = (OverTimeSymphonyRequestModel)Assert.IsAssignableFrom<ViewResultBase>(Open(new OverTimeSymphonyRequestController()).Save((long?)null)).Model;
            model.RequestTypeCode = 1;
            model.EmployeeId = 1;
            model.SectionCode = "1";
            model.RequestDate = day;
            model.TimeFrom = new TimeSpan(18, 0, 0);
            model.TimeTo = new TimeSpan(20, 0, 0);
            model.OvertimeTypeCode = 2;
            model.EventName = "event " + day.Ticks;
            Assert.Equal(true, Field(Open(new OverTimeSymphonyRequestController()).ValidateOverTimeRequest(model), "success"));
            Assert.Equal(true, Field(Open(new OverTimeSymphonyRequestController()).Save(model), "success"));

            var waiting = new BLL.WorkFlow.OverTimeSymphonyRequestSignatureRepository(Branch, Languages.English)
                .GetOverTimeSymphonyRequestByUser(new RequestSearch { SrchUserId = 1 });
            Assert.Contains(waiting, r => r.EventName == model.EventName);

            model.OverTimeRequestId = null;
            Assert.Equal(false, Field(Open(new OverTimeSymphonyRequestController()).Save(model), "success"));
        }
    }
}
