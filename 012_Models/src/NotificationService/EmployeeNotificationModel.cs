using System;
using System.Collections.Generic;

namespace Models.NotificationService
{
    /// <summary>A notification sent to an employee (table EmployeeNotification).</summary>
    public partial class EmployeeNotificationModel
    {
        public int? EmployeeNotificationCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int? NotificationTemplateTypeCode { get; set; }
        public string NotificationTemplateTypeName { get; set; }
        public DateTime? NotificationDate { get; set; }
        public string UserImage { get; set; }
    }

    /// <summary>The search of the employees' notifications: only those of the employees the user may see.</summary>
    public partial class EmployeeNotificationSearch
    {
        public List<int> UserEmployees { get; set; } = new List<int>();
    }

    /// <summary>A kind of notification (table NotificationTemplateType).</summary>
    public partial class NotificationTemplateTypeModel
    {
        public int NotificationTemplateTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
