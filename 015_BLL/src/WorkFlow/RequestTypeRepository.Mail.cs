using System.Data.SqlClient;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    public partial class RequestTypeRepository
    {
        /// <summary>The mail server a request type's notifications are sent with (its Sender* columns in WF_RequestType).</summary>
        public EmailSettings GetEmailSettings(RequestType requestType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmailSettings>(
                    "SELECT SenderHostName AS HostName, SenderFrom AS FromAddress, SenderUserName AS UserName, SenderPassword AS Password, " +
                    "ISNULL(SenderPort, 0) AS PortNumber, SenderName AS DisplayName, ISNULL(IsEnableSSL, 0) AS EnableSsl FROM WF_RequestType WHERE RequestTypeId = @requestTypeId",
                    new { requestTypeId = (int)requestType });
            }
        }
    }
}
