namespace Models.WorkFlow
{
    /// <summary>Privilege codes of the vacation screens that name them by this enum.</summary>
    public enum ArabicRequestTypeEnum
    {
        /// <summary>The vacation resumption (back to work) bridge page of the vacation signatures.</summary>
        VacationResumptionRequest = 37001
    }

    /// <summary>Privilege codes of the back to work request signature screen.</summary>
    public static class BackToWorkRequestSignaturePages
    {
        public const int SignatureRequest = 37002;
    }
}

namespace Models.WorkFlow
{
    /// <summary>Privilege codes of the time permission signature screen.</summary>
    public enum PermissionAuthorization
    {
        SignaturePermissionRequest = 37003,
        SignaturePermissionRequestDetails = 37004,
        SaveSignaturePermissionRequest = 37005,
        /// <summary>The signer may set the request's mission place.</summary>
        MissionPlace = 37006
    }

    /// <summary>The mobile notification templates of a request signature (MobileNotificationTemplate codes).</summary>
    public enum RequestSignatureEmailTemplate
    {
        RequestSignatureApproved = 37010,
        RequestSignatureReject = 37011,
        RequestSignatureEndTrackForEmployee = 37012
    }
}
