using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Common
{
    /// <summary>The months whose pay slips were sent (table PaySlipNotification), written with Dapper.</summary>
    public class PaySlipNotificationRepository : BaseRepository, IDisposable
    {
        public PaySlipNotificationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Add(PaySlipNotificationModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("INSERT INTO PaySlipNotification (PYear, Period, SendBy, SendDate) VALUES (@PYear, @Period, @SendBy, @SendDate)", model);
            }
        }

        public void Dispose()
        {
        }
    }
}
