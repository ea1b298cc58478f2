/*
 * Sends attendance requests for holiday maps, Wi-Fi networks and finger-area projects to a remote
 * web API through the injected integration manager, and returns the manager's WebApiResponse
 * wrappers unchanged. On each call the base address is looked up from the current user's client.
 * Holiday-map calls use the MainAPI entry, and the other calls use the Attendance entry. Searches
 * either build a dictionary of query parameters (the holiday map and the finger-area code lookup)
 * or post a search model as the body. The class keeps no state apart from the manager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ERPWeb.Areas.Attendance.IServices;
using ERPWeb.Helper;
using Models.Attendance;
using Models.Base;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Attendance.Services
{
    public class ApiAttendanceService : IApiAttendanceService
    {
        /// <summary>
        /// Set once by the constructor and used by every method. This class adds no caching,
        /// checking or mapping around what the manager returns.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        public ApiAttendanceService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }
        #region HOLIDAYS MAP REQUEST

        /// <summary>
        /// Unfiltered GET of the whole holiday map collection. The search overload below calls a
        /// separate search endpoint instead.
        /// </summary>
        public async Task<WebApiResponse<IList<HolidaysMapModel>>> GetHolidaysMap()
        {
            return await _integrationManager.Get<IList<HolidaysMapModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.HolidaysMap);
        }

        /// <summary>
        /// Turns the optional search fields into query parameters for the holiday-map search
        /// endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<HolidaysMapModel>>> GetHolidaysMap(SearchAttendance searchModel)
        {
            // A null SrchFromDate leaves fromDate null, but the "fromDate" key is still added to
            // the dictionary with that null value. The same applies to toDate.
            string fromDate = null;
            // Dates are written month first with a 24-hour clock. In a .NET custom format, '/' and
            // ':' become the current culture's date and time separators, so the text can differ by
            // culture.
            if (searchModel.SrchFromDate != null)
                fromDate = searchModel.SrchFromDate.Value.ToString("MM/dd/yyyy HH:mm:ss");

            string toDate = null;
            if (searchModel.SrchToDate != null)
                toDate = searchModel.SrchToDate.Value.ToString("MM/dd/yyyy HH:mm:ss");

            // Religion, nationality and year are passed through as they are, nulls included.
            // Nothing checks that any filter was set, so an empty search still calls the endpoint.
            var queryParameters = new Dictionary<string, object>
            {
                { "fromDate", fromDate},
                { "toDate",  toDate},
                { "religionCode", searchModel.SrchReligionCode },
                { "nationalityCode", searchModel.SrchNationalityCode },
                { "year", searchModel.SrchYear },
            };
            return await _integrationManager.Get<IList<HolidaysMapModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.GetHolidaysMapSearch, queryParameters);
        }

        /// <summary>
        /// Single-record fetch: the key goes to the manager together with the shared HolidaysMap
        /// endpoint to select one record.
        /// </summary>
        public async Task<WebApiResponse<HolidaysMapModel>> GetHolidaysMap(object key)
        {
            return await _integrationManager.Get<HolidaysMapModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.HolidaysMap, key);
        }

        /// <summary>
        /// Sends the whole list in one POST to the list endpoint, not the single-record one, and
        /// expects the saved list back.
        /// </summary>
        public async Task<WebApiResponse<List<HolidaysMapModel>>> AddHolidaysMap(List<HolidaysMapModel> model)
        {
            return await _integrationManager.Post<List<HolidaysMapModel>, List<HolidaysMapModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.AddHolidaysMapList, model);
        }


        public async Task<WebApiResponse<HolidaysMapModel>> EditHolidaysMap(HolidaysMapModel model, object key)
        {
            // The record key sent with the PUT is read from model.HolidaysMapCode, so that code
            // must be set on the model before calling.
            return await _integrationManager.Put<HolidaysMapModel, HolidaysMapModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.HolidaysMap, model, model.HolidaysMapCode);
        }

        public async Task<WebApiResponse<bool>> RemoveHolidaysMap(object key)
        {
            // The API's reply to the delete is read as a bool payload.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.HolidaysMap, key);

        }
        #endregion


        #region WifiNetwork REQUEST


        public async Task<WebApiResponse<WifiNetworkModel>> GetWifiNetwork(object key)
        {
            // Wi-Fi network and finger-area calls target the Attendance API entry instead of
            // MainAPI, so that entry must exist for the current user's client.
            return await _integrationManager.Get<WifiNetworkModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.WifiNetwork, key);
        }


        public async Task<WebApiResponse<List<WifiNetworkModel>>> GetWifiNetwork_Read(QuickSearchModel search)
        {

            // The search criteria go as a QuickSearchModel POST body, not as query parameters.
            return await _integrationManager.Post<QuickSearchModel, List<WifiNetworkModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.GetWifiNetworkSearch, search);
        }
        #endregion


        #region WifiNetwork REQUEST


        public async Task<WebApiResponse<WifiNetworkModel>> AddWifiNetwork(WifiNetworkModel model)
        {
            return await _integrationManager.Post<WifiNetworkModel, WifiNetworkModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.WifiNetwork, model);

        }

        public async Task<WebApiResponse<WifiNetworkModel>> EditWifiNetwork(WifiNetworkModel model, object key)
        {
            // As with holiday maps, the PUT key is taken from model.WifiNetworkCode.
            return await _integrationManager.Put<WifiNetworkModel, WifiNetworkModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.WifiNetwork, model, model.WifiNetworkCode);

        }

        public async Task<WebApiResponse<bool>> RemoveWifiNetwork(object key)
        {

            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.WifiNetwork, key);

        }

        #endregion

        #region FingerAreaProjects REQUEST


        public async Task<WebApiResponse<FingerAreaProjectsModel>> GetFingerAreaProjects(object key)
        {
            return await _integrationManager.Get<FingerAreaProjectsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.FingerAreaProjects, key);
        }

        public async Task<WebApiResponse<List<FingerAreaProjectsModel>>> GetAllFingerAreaProjectsByFingerAreaCode(int fingerAreaCode)
        {
            // The only filter is fingerAreaCode, sent as a query parameter to its own endpoint.
            // For example, passing 7 gives fingerAreaCode=7.
            var queryParameters = new Dictionary<string, object>
            {
                { "fingerAreaCode", fingerAreaCode },
            };
            return await _integrationManager.Get<List<FingerAreaProjectsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.GetAllFingerAreaProjectsByFingerAreaCode, queryParameters);

        }

        public async Task<WebApiResponse<List<FingerAreaProjectsModel>>> GetFingerAreaProjects_Read(FingerAreaProjectsSerchModel search)
        {
            // The search model travels as the POST body, and the matching list comes back in the
            // response.
            return await _integrationManager.Post<FingerAreaProjectsSerchModel, List<FingerAreaProjectsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.GetFingerAreaProjectsSearch, search);
        }
        public async Task<WebApiResponse<List<FingerAreaProjectsModel>>> GetFingerAreaProjectsList()
        {
            // Plain GET on the shared FingerAreaProjects endpoint with no key or filter, so it
            // asks for the full list.
            return await _integrationManager.Get<List<FingerAreaProjectsModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.FingerAreaProjects);
        }

        public async Task<WebApiResponse<FingerAreaProjectsModel>> AddFingerAreaProjects(FingerAreaProjectsModel model)
        {
            return await _integrationManager.Post<FingerAreaProjectsModel, FingerAreaProjectsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.FingerAreaProjects, model);
        }

        public async Task<WebApiResponse<FingerAreaProjectsModel>> EditFingerAreaProjects(FingerAreaProjectsModel model, object key)
        {
            // The PUT key is taken from model.FingerAreaProjectsCode.
            return await _integrationManager.Put<FingerAreaProjectsModel, FingerAreaProjectsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.FingerAreaProjects, model, model.FingerAreaProjectsCode);
        }

        public async Task<WebApiResponse<bool>> RemoveFingerAreaProjects(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.FingerAreaProjects, key);

        }
        public async Task<WebApiResponse<int>> UploadProjectFile(byte[] bytes)
        {
            // Posts the raw file bytes as the request body. The integer in the response is handed
            // back to the caller without being read here.
            return await _integrationManager.Post<byte[], int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.UploadProjectFile, bytes);
        }
        public async Task<WebApiResponse<int>> UploadProjectUnitFile(byte[] bytes)
        {
            // Same pattern as UploadProjectFile, but sent to the project-unit upload endpoint.
            return await _integrationManager.Post<byte[], int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Attendance), ApiEndPoints.UploadProjectUnitFile, bytes);
        }
        #endregion
    }

}
