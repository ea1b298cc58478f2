using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The workflow request types (table WF_RequestType) and their settings, read with Dapper. The class is
    /// partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class RequestTypeRepository : BaseRepository, IDisposable
    {
        public RequestTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT RequestTypeId, RequestTypeName, RequestTypeNameEn, " + (LanguageId == Languages.Arabic ? "RequestTypeName" : "RequestTypeNameEn") +
            " AS DisplayName, IsActive, IsEditable, IsMobile, CanDelegation, SendEmailNotification, AsyncWhatsAppMessage, SignatureApprovedCommentMandatory, " +
            "SignatureRefusedComentMandatory, BackdatedDaysAllowed, RequestTypeRepoPrint, WorkedByDefaultContract, WorkedByAssignmentContract, " +
            "NotifSignCountAction, NotifSignCountController, NotifSignCountArea, IsApi, IsUsed, DisplayUserName, CategoryCode FROM WF_RequestType ";

        public List<RequestTypeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<RequestTypeModel>(Select + "ORDER BY RequestTypeId").ToList();
            }
        }

        public List<RequestTypeModel> GetAllActiveTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<RequestTypeModel>(Select + "WHERE IsActive = 1 ORDER BY RequestTypeId").ToList();
            }
        }

        public RequestTypeModel GetById(int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<RequestTypeModel>(Select + "WHERE RequestTypeId = @requestTypeId", new { requestTypeId });
            }
        }

        /// <summary>Whether a comment is required to approve a request of this type.</summary>
        public bool CheckSignatureApprovedComentMandatory(int requestTypeId)
        {
            return GetById(requestTypeId)?.SignatureApprovedCommentMandatory ?? false;
        }

        /// <summary>Whether a comment is required to refuse a request of this type.</summary>
        public bool CheckSignatureRefusedComentMandatory(int requestTypeId)
        {
            return GetById(requestTypeId)?.SignatureRefusedComentMandatory ?? false;
        }

        /// <summary>The print form of this request type, 0 when it has none.</summary>
        public int GetRequestTypeRepoPrint(int requestTypeId)
        {
            return GetById(requestTypeId)?.RequestTypeRepoPrint ?? 0;
        }

        /// <summary>
        /// Whether a request of this type may carry this date: not before today less the days that the type
        /// allows a request to be backdated (none when it sets no number).
        /// </summary>
        public bool RequestDateIsValid(DateTime requestDate, DateTime currentDate, int requestTypeId)
        {
            var requestType = GetById(requestTypeId);
            return requestDate.Date >= currentDate.Date.AddDays(-(requestType?.BackdatedDaysAllowed ?? 0));
        }

        public void Dispose()
        {
        }
    }
}
