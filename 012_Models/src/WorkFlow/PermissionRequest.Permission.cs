using System;
using System.Collections.Generic;
using Models.Attendance.Shifts;
using Models.Base;
using Models.Personal;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>A time permission request (table WF_PermissionRequest), as the workflow web API takes and returns it.</summary>
    public partial class ApiPermissionRequestModel
    {
        public int EmployeeId { get; set; }
        /// <summary>Comma-separated employee codes when a manager asks for several employees at once.</summary>
        public string EmployeeCodes { get; set; }
        public byte TimePermissionCode { get; set; }
        public DateTime PermissionsDate { get; set; }
        public string PermissionsDateHijri { get; set; }
        public DateTime? TimeFrom { get; set; }
        public DateTime? TimeTo { get; set; }
        public int? TotalMinutes { get; set; }
        /// <summary>The permission is for coming late (or, otherwise, for leaving early).</summary>
        public bool? ComeLateOrOutEarly { get; set; }
        public bool IsNextDay { get; set; }
        public int? MissionPlaceCode { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public string Reason { get; set; }
        public byte MainType { get; set; }
        public long? ParentRequest { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        public bool IsFromMobile { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public TrackModel TrackCodeNavigation { get; set; }
        public int AddBy { get; set; }
        public DateTime AddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? LastChangeBy { get; set; }
        public DateTime? ChangeDate { get; set; }
        public string AttachementFilePath { get; set; }
        public string Filebase64 { get; set; }
        public List<ApiPermissionRequestSignatureModel> PermissionRequestSignatures { get; set; }
    }

    /// <summary>Several time permissions one employee asks for at once (one row each in ApiPermissionRequestDetails);
    /// the screen sends them to the workflow API as a list of ApiPermissionRequestModel.</summary>
    public partial class ApiPermissionMultiRequestModel
    {
        public long? PermissionRequestId { get; set; }
        public int EmployeeId { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public short PYear { get; set; }
        public int AddBy { get; set; }
        public DateTime AddDate { get; set; }
        public string AddDateHijri { get; set; }
        public string AttachementFilePath { get; set; }
        public string Filebase64 { get; set; }
        public List<ApiPermissionRequestModel> ApiPermissionRequestDetails { get; set; } = new List<ApiPermissionRequestModel>();
    }

    /// <summary>A signer's step on a time permission request (table WF_PermissionRequestSignature).</summary>
    public partial class ApiPermissionRequestSignatureModel
    {
        public int PermissionRequestSignatureId { get; set; }
        public long PermissionRequestId { get; set; }
        public int StepNumber { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? Turn { get; set; }
        public int UserId { get; set; }
    }

    /// <summary>A permission request with its employee, for the details page.</summary>
    public partial class PermissionReqDetailEmpInfoDto
    {
        public ApiPermissionRequestModel PermissionRequestNavigation { get; set; }
        public EmployeeModel EmployeeInfoNavigation { get; set; }
    }

    /// <summary>What the signer's page of a permission request shows: the request, the employee's attendance of the
    /// day, shift, permissions of the month and the request type's comment rules.</summary>
    public partial class PermissionCustomDetailDto
    {
        public ApiPermissionRequestModel PermissionRequestNavigation { get; set; }
        public List<TimeAttendanceModel> TimeAttendance { get; set; }
        public EmployeeModel EmployeeInfo { get; set; }
        public ShiftTypeModel ShiftType { get; set; }
        public int PermissionCountPerMonth { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
    }
}
