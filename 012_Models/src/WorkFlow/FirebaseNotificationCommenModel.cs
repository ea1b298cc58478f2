using Models.Base;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace Models.WorkFlow
{
    /// <summary>
    /// What a workflow push notification needs: the receivers (UserIdz, plus UserIdZAfterTrack for the after-track
    /// template), the request, the templates, and the connection/language captured on the request thread.
    /// </summary>
    public partial class FirebaseNotificationCommenModel
    {
        public List<int> UserIdz { get; set; } = new List<int>();
        public List<int> UserIdZAfterTrack { get; set; }
        public int NextUserId { get; set; }
        public int AddBy { get; set; }
        public int? EmployeeCode { get; set; }
        public int? CurrentEmployeeCode { get; set; }
        public DateTime? RequestDate { get; set; }
        public int TrackCode { get; set; }
        public int RequestType { get; set; }
        public int NotificationTemplateCode { get; set; }
        public string SignatureLink { get; set; }
        public List<Models.Personal.EmployeeModel> MailingList { get; set; }
        public string ConnectionString { get; set; }
        public Languages CurrentLanguage { get; set; }
        public MobileNotificationTemplateModel MobileNotificationTemplateModel { get; set; }
        public MobileNotificationTemplateModel MobileNotificationTemplateAfterTrackModel { get; set; }
        public FirebaseRequestDataModel FirebaseRequestDataModel { get; set; }
    }

    /// <summary>The data sent with a push notification so the mobile application opens the request (or its signature).</summary>
    public partial class FirebaseRequestDataModel
    {
        public long RequestId { get; set; }
        public long? SignatureId { get; set; }
        public int RequestType { get; set; }
        public int StepNumber { get; set; }
        public byte? RequestStatus { get; set; }
    }
}
