using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.NotificationService;
using Models.Personal;

namespace BLL.NotificationService
{
    /// <summary>The notifications sent to the employees (table EmployeeNotification), newest first, with Dapper.</summary>
    public class EmployeeNotificationRepository : BaseRepository, IDisposable
    {
        public EmployeeNotificationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// A page (skip, take) of the notifications of the search's employees; total is the count of all of them, employees and
        /// notificationTemplateTypes the employees and the kinds the page names.
        /// </summary>
        public List<EmployeeNotificationModel> GetAll(EmployeeNotificationSearch search, int skip, int take, out int total,
            out List<EmployeeModel> employees, out List<NotificationTemplateTypeModel> notificationTemplateTypes)
        {
            var userEmployees = search.UserEmployees ?? new List<int>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                total = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeeNotification WHERE EmployeeCode IN @userEmployees", new { userEmployees });
                var page = connection.Query<EmployeeNotificationModel>("SELECT * FROM EmployeeNotification WHERE EmployeeCode IN @userEmployees " +
                    "ORDER BY NotificationDate DESC, EmployeeNotificationCode DESC OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", new { userEmployees, skip, take }).ToList();
                var codes = page.Select(p => p.EmployeeCode).Distinct().ToList();
                employees = connection.Query<EmployeeModel>("SELECT EmployeeCode, English_Name AS Name, Arabic_Name FROM Employee WHERE EmployeeCode IN @codes", new { codes }).ToList();
                var types = page.Where(p => p.NotificationTemplateTypeCode.HasValue).Select(p => p.NotificationTemplateTypeCode.Value).Distinct().ToList();
                notificationTemplateTypes = connection.Query<NotificationTemplateTypeModel>("SELECT NotificationTemplateTypeCode, Name, Arabic_Name FROM NotificationTemplateType " +
                    "WHERE NotificationTemplateTypeCode IN @types", new { types }).ToList();
                return page;
            }
        }

        public void Dispose()
        {
        }
    }
}
