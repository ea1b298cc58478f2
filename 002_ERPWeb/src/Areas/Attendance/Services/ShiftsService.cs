/*
 * Sends shift-type requests to the current user's MainAPI through the injected integration
 * manager: list, fetch by key, add, edit and delete on the ShiftType endpoint, plus one read of
 * static lookup lists. Each result comes back as the manager's WebApiResponse without changes.
 */
using ERPWeb.Areas.Attendance.IServices;
using ERPWeb.Helper;
using Models.Attendance.Shifts;
using Models.Base;
using Models.SSTWebClients;
using SST.Integration;
using SST.Integration.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Attendance.Services
{
    public class ShiftsService : IShiftsService
    {
        private readonly IIntegrationManager _integrationManager;
        public ShiftsService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }

        public async Task<WebApiResponse<IList<ShiftTypeModel>>> GetShiftType()
        {
            // The base address is looked up from CommonHelper.CurrentUser on every call, not
            // stored when the service is built.
            return await _integrationManager.Get<IList<ShiftTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ShiftType);
        }

        public async Task<WebApiResponse<ShiftTypeModel>> GetShiftType(object key)
        {
            // The key is passed with the ShiftType endpoint to select a single shift type.
            return await _integrationManager.Get<ShiftTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ShiftType, key);
        }

        public async Task<WebApiResponse<ShiftTypeModel>> AddShiftType(ShiftTypeModel model)
        {
            return await _integrationManager.Post<ShiftTypeModel, ShiftTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ShiftType, model);
        }

        public async Task<WebApiResponse<ShiftTypeModel>> EditShiftType(ShiftTypeModel model, object key)
        {
            // The key sent with the PUT comes from model.ShiftTypeCode, so that code must be
            // filled in on the model.
            return await _integrationManager.Put<ShiftTypeModel, ShiftTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ShiftType, model, model.ShiftTypeCode);
        }

        public async Task<WebApiResponse<bool>> RemoveShiftType(object key)
        {
            // The API's reply to the delete is read as a bool payload.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.ShiftType, key);
        }


        /// <summary>
        /// Reads the shared StaticLists endpoint, not a shift-specific one, and passes no
        /// parameters. The result holds whatever lookups that endpoint returns.
        /// </summary>
        public async Task<WebApiResponse<IList<LookupModel>>> GetShiftTimeType()
        {
            return await _integrationManager.Get<IList<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.MainAPI), ApiEndPoints.StaticLists);
        }
    }
}
