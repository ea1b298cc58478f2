using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A time permission request (table WF_PermissionRequest) as the screens that read the database directly use it.</summary>
    public partial class PermissionRequestModel
    {
        public long? PermissionRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public byte TimePermissionCode { get; set; }
        public string TimePermissionName { get; set; }
        public DateTime PermissionsDate { get; set; }
        public string PermissionsDateHijri { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public int? TotalMinutes { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public string Reason { get; set; }
        public int? MissionPlaceCode { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public int TrackCode { get; set; }
        public int AddBy { get; set; }
        public DateTime AddDate { get; set; }
        public string AddDateHijri { get; set; }
        public List<PermissionRequestSignatureModel> PermissionRequestSignatures { get; set; } = new List<PermissionRequestSignatureModel>();

        /// <summary>The start time as the mails show it (HH:mm).</summary>
        public string TimeFromFormatted => TimeFrom.ToString(@"hh\:mm");
        /// <summary>The end time as the mails show it (HH:mm).</summary>
        public string TimeToFormatted => TimeTo.ToString(@"hh\:mm");
    }

    /// <summary>One signer's step on a time permission request (table WF_PermissionRequestSignature). Turn: 0 the
    /// signer's turn, 1 acted on, 2 not the signer's turn yet.</summary>
    public partial class PermissionRequestSignatureModel
    {
        public int PermissionRequestSignatureId { get; set; }
        public long PermissionRequestId { get; set; }
        public int StepNumber { get; set; }
        public int UserId { get; set; }
        public int? Turn { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        /// <summary>The mission place the signer sets on the request (not a column of the signature).</summary>
        public int? MissionPlaceCode { get; set; }
    }

    /// <summary>What the signature screen hands to its mail thread for one saved signature.</summary>
    public partial class PermissionSendMailThread
    {
        public PermissionRequestModel PermissionRequest { get; set; }
        public PermissionRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public int NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }

    public partial class FirebaseNotificationCommenModel
    {
        /// <summary>The signer, taken before the notification thread starts.</summary>
        public int CurrentUserCode { get; set; }
    }
}
