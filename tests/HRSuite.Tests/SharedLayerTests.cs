using System;
using System.Net;
using System.Threading.Tasks;
using ERPWeb.IntegrationService;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The web application's API service against an HTTP listener on 127.0.0.1.</summary>
    public class SharedLayerTests
    {
        private static LoggedUser SignIn(string userName, string password) => new LoggedUser
        {
            UserName = userName,
            Password = password,
            SelectedBranch = new BranchModel { BranchId = 3, ClientCode = 7, ServerName = "127.0.0.1", DatabaseName = "HR", PayrollServerName = "127.0.0.1", PayrollDataBaseName = "Payroll" }
        };

        [Fact]
        public async Task LoginSendsTheBranchAndReadsTheUserWithItsClientApis()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200,
                    "{\"UserCode\":12,\"Name\":\"Sara\",\"UserPrivileges\":[5],\"Client\":{\"ClientCode\":7,\"ClientApis\":[" +
                    "{\"ApiId\":14,\"ApiUrl\":\"http://127.0.0.1:9/old\",\"IsActive\":false},{\"ApiId\":14,\"ApiUrl\":\"http://127.0.0.1:9/erp\",\"IsActive\":true}]}," +
                    "\"SelectedBranch\":{\"BranchId\":3,\"AppSettings\":{\"CountryCode\":\"EG\"}}}");

                var response = await new ApiService().Login(SignIn("sara a", "p&ss"), prefix + "Login/Login");
                var asked = await served;

                Assert.Equal("/Login/Login?userName=sara%20a&password=p%26ss", asked.Url);
                Assert.Equal("HR", asked.Headers["dbname"]);
                Assert.Equal("Payroll", asked.Headers["payrolldbname"]);
                Assert.Equal("7", asked.Headers["ClientCode"]);
                Assert.Equal("3", asked.Headers["BranchId"]);
                Assert.True(response.IsSucceded);
                Assert.Equal(12, response.Response.UserCode);
                Assert.Equal(new[] { 5 }, response.Response.UserPrivileges);
                Assert.Equal("http://127.0.0.1:9/erp", response.Response.Client.GetApiByKey(ClientApi.ERP));
                Assert.Null(response.Response.Client.GetApiByKey(ClientApi.Payroll));
                Assert.Equal("EG", response.Response.SelectedBranch.GetAppSettingByKey(ClientKeySetting.CountryCode));
            }
        }

        [Fact]
        public async Task TokenRequestCarriesUserAndClientAndReportsARefusal()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 401, "\"no\"");

                var response = await new ApiService().GetUserApiToken(12, 7, prefix + "Authentication");
                var asked = await served;

                Assert.Equal("/Authentication/12/7", asked.Url);
                Assert.False(response.IsSucceded);
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            }
        }

        [Fact]
        public async Task LoginGivesNothingWhenTheApiCannotBeReached()
        {
            var response = await new ApiService().Login(SignIn("sara", "x"), LocalApi.FreePrefix() + "Login/Login");

            Assert.Null(response);
        }
    }
}
