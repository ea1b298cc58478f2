/*
 * Builds a status page of the REST APIs a client is licensed for and checks whether each one
 * answers. Index reads the client's licensed module codes and maps each one to an API id through
 * GetApiByModuel. It keeps only the matching rows of the client's API list, sends one GET per API
 * to its base URL plus "WeatherForecast", and sets IsActive from the outcome. The probes run one
 * after another on the single HttpClient held by the controller. The filtered list becomes the
 * view model.
 */
using BLL.Common;
using Models.Base;
using Models.SSTWebClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class TestApiSetUpController : BaseController
    {
        /// <summary>
        /// Created once per controller instance in the constructor and reused for every probe that
        /// Index sends during a request.
        /// </summary>
        private readonly HttpClient _httpClient;


        public TestApiSetUpController()
        {
            _httpClient = new HttpClient();
        }

        [Audit]

        public async Task< ActionResult> Index()
        {
            // Stays empty and unused when the client has no licensed modules, because that path
            // returns View() without a model.
            List<ClientAPIModel> clientApis = new List<ClientAPIModel>();

            // Licences are read through ConnectionString, while the API catalogue below is read
            // through AppConnectionString, so the two lists come through different connections
            // keyed by the same ClientCode.
            CustomerLicenseRepository repository = new CustomerLicenseRepository(ConnectionString, CurrentLanguage);
            // Each returned int is an AppModule code, which GetApiByModuel translates into an API
            // id below.
            List<int> appModuleCodes = repository.GetAppModuleLicence(Convert.ToInt32(ClientCode));

            // With no licensed modules, no API list is fetched and no probe is sent.
            if (appModuleCodes.Count > 0)
            {
                CustomerLicenseRepository repo = new CustomerLicenseRepository(AppConnectionString, CurrentLanguage);
                List<ClientAPIModel> allApis = repo.GetAllAPIsWithURL(Convert.ToInt32(ClientCode));
                List<int> apiIdz = new List<int>();

                // Modules without an API mapping return null and are skipped. AdminComm and Common
                // both yield SiteComponents, so apiIdz can hold the same id twice, which makes no
                // difference to Contains below.
                appModuleCodes.ForEach(x => { var api = GetApiByModuel(x); if (api != null) apiIdz.Add((int)api); });
                // Example: licensed modules Security and Dashboard give apiIdz {Security,
                // Dashboard} as RestUrlCategory ids. Only the catalogue rows with those two ApiId
                // values survive, and every other API in the client's catalogue is neither shown
                // nor probed.
                clientApis = allApis.Where(x => apiIdz.Contains(x.ApiId)).ToList();

                // Each item is probed in turn and awaited before the next, so total time grows
                // with the number of APIs and one slow endpoint delays the whole page. Every
                // branch below calls the same endpoint, base URL plus "WeatherForecast"; only the
                // Security branch reads the status code the other way round.
                foreach (var item in clientApis)
                {
                    // ApiId is compared against both RestUrlCategory and ClientApi values in this
                    // chain, so the numbers of both enums are matched against the same id field.
                    if (item.ApiId == (int)RestUrlCategory.SiteComponents)
                    {
                        try
                        {
                            // ApiUrl is concatenated with no separator added, so the stored URL
                            // must end with "/" for the request to reach the intended path.
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            // A 401 reply is taken as proof that the endpoint is reachable and
                            // sets IsActive to true. Any other status leaves IsActive as the
                            // catalogue loaded it.
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Any exception from the call, such as a refused connection, a name
                            // lookup failure or a timeout, marks the API inactive instead of
                            // failing the page.
                            item.IsActive = false;
                        }
                    }


                    else if (item.ApiId == (int)RestUrlCategory.Dashboard)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)ClientApi.Authentication)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)RestUrlCategory.Security)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            // Unlike the other branches, Security is marked active on any status
                            // except 401, so a 200 or a 404 counts as active here, while a 401
                            // leaves the loaded value.
                            if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)ClientApi.BasicData)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)RestUrlCategory.Workflow)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)RestUrlCategory.Appraisal)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)RestUrlCategory.GeneralSettings)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)RestUrlCategory.Personal)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)RestUrlCategory.EmployeeAttendance)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)ClientApi.Training)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else if (item.ApiId == (int)RestUrlCategory.Personal)
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                    else
                    {
                        try
                        {
                            var response = await _httpClient.GetAsync(item.ApiUrl + "WeatherForecast");
                            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                item.IsActive = true;
                            }

                        }
                        catch (System.Exception ex)
                        {
                            item.IsActive = false;
                        }
                    }
                }
                // The view receives only the filtered and probed items. This action does not write
                // the IsActive values set above back to any store.
                return View(clientApis);
            }
            else
            {
                // No model is passed, so the view must handle a null model for clients without
                // licensed modules.
                return View();
            }
        }

        /// <summary>
        /// Translates an AppModule code into the RestUrlCategory id of the API that serves it, or
        /// returns null when the module has no API. For example, AppModule.Training gives
        /// RestUrlCategory.GeneralSettings.
        /// </summary>
        private int? GetApiByModuel(int appModuleCode)
        {
            switch (appModuleCode)
            {
                case (int)AppModule.Security:
                    return (int)RestUrlCategory.Security;
                case (int)AppModule.WorkFlow:
                    return (int)RestUrlCategory.Workflow;
                case (int)AppModule.Appraisal:
                    return (int)RestUrlCategory.Appraisal;
                // Both module codes share the SiteComponents API, so a client licensed for either
                // or both still gets that API row only once in the filtered list.
                case (int)AppModule.AdminComm:
                case (int)AppModule.Common:
                    return (int)RestUrlCategory.SiteComponents;
                case (int)AppModule.Training:
                    return (int)RestUrlCategory.GeneralSettings;
                case (int)AppModule.Dashboard:
                    return (int)RestUrlCategory.Dashboard;
                case (int)AppModule.Personal:
                    return (int)RestUrlCategory.Personal;
                case (int)AppModule.Recruitment:
                    return (int)RestUrlCategory.Recruitment;
                case (int)AppModule.Attendance:
                    return (int)RestUrlCategory.EmployeeAttendance;
                // Null tells Index to skip the module rather than look up an API for it.
                default:
                    return null;


            }
        }
    }
}
