namespace Models.WorkFlow
{
    /// <summary>A request's or signature's approval flag as a new request writes it (the values of RequestState).</summary>
    public enum AcceptRefuseApproval : byte
    {
        Pending = 0,
        Accepted = 1,
        Refused = 2
    }

    /// <summary>A new signature row's Turn: 0 the signer's turn now, 2 a later step of an ordered track.</summary>
    public enum RequestTurn
    {
        ActionMode = 0,
        PostponeMode = 2
    }

    /// <summary>Push notice templates of the older request screens; other screens append.</summary>
    public enum NotificationTemplateCodes
    {
        FirstSignature = 50101,
        RequestDeletedByEmployee = 50102,
        // The compensation final approval's notices.
        RequestFinalApproval = 50141,
        RequestFinalApprovalComplete = 50142,
        RequestFinalRefused = 50143,
        FinalRequestPending = 50144,
        FinalRequestApprovalComplete = 50145,
        FinalRequestRejected = 50146
    }

    /// <summary>The setting WFPermissionCalcMinute: how a permission's minutes are checked against its type's limits.</summary>
    public enum PermissionCalcMinuteOption
    {
        WithoutLimit = 0,
        WithMaxMinutes = 1,
        WithFlexibleMaxAndMin = 2
    }

    /// <summary>Request type ids of the older request screens (the values of Models.Base.RequestType).</summary>
    public enum RequestTypeList
    {
        TimePermission = 2
    }

    /// <summary>A time permission type's VacationAffectionCode: whether the permission is taken from the vacation balance.</summary>
    public enum VacationAffectionDays
    {
        NotAllow = 0,
        Allow = 1
    }

    /// <summary>The setting VacBalanceCalcPeriod: the period whose balance a vacation or permission is checked against.</summary>
    public enum VacationBalanceCalcPeriodOptions
    {
        InCurrentYear = 1,
        InCurrentMonth = 2
    }
}
