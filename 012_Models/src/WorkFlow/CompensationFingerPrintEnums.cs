namespace Models.WorkFlow
{
    /// <summary>A signer's reply on a signature row (Approved): 0 none yet, 1 approve, 2 refuse, 3 send back.</summary>
    public enum SignatureActions : byte
    {
        PENDING = 0,
        Approve = 1,
        Refuse = 2,
        Inverse = 3
    }

    /// <summary>A signature row's Turn as the final signature screen reads it: 1 signed, 2 a later step.</summary>
    public enum SignatureTurnStatus : byte
    {
        Done = 1,
        WaitingOtherSignatures = 2
    }

    /// <summary>A signature row's Turn as the fingerprint signature screen reads it: 1 signed, 2 a later step.</summary>
    public enum TurnState : byte
    {
        Seen = 1,
        NotYourTurn = 2
    }

    /// <summary>A new request's or signature's status (0 while in its track).</summary>
    public enum RequestsStatuses : byte
    {
        Normal = 0
    }

    /// <summary>A request's MainType: 0 a new request, 1 a request that cancels CancelRequestNumber.</summary>
    public enum MainType : byte
    {
        AddNew = 0,
        Cancel = 1
    }

    /// <summary>A signer's reply as the compensation mails read it.</summary>
    public enum UserTypesMsg : byte
    {
        Waiting = 0,
        Approved = 1,
        Reject = 2
    }

    /// <summary>A request's or signer's status as the compensation screens read it.</summary>
    public enum ApprovalStatus : byte
    {
        Pending = 0,
        Approve = 1,
        Reject = 2
    }

    /// <summary>The status a new compensation request is saved with (RequesStatus).</summary>
    public enum EmployeeRequestStatus : byte
    {
        Approved = 0
    }

    /// <summary>A request's final approval (FinalApproval) while it waits in its final track.</summary>
    public enum RequestSignatureStatus : byte
    {
        Pending = 0
    }

    /// <summary>A request's DepartmentApproval once its department track approved it.</summary>
    public enum RequestDepartmentApprovalTypes : byte
    {
        SectionApproval = 1,
        DepartmentManagerApproval = 1
    }

    /// <summary>A new signature row's reply on a compensation request (none yet).</summary>
    public enum CompensationRequestForADayOfRestApprovedStatus : byte
    {
        Forwarded = 0
    }

    /// <summary>The step a new request's first signer stands at.</summary>
    public enum CsrRequestStepes
    {
        First = 1
    }

    /// <summary>The calendar DateUtilities.ConvertDateToHijri formats a date in.</summary>
    public enum CalendarConvention
    {
        HijriSaudi = 0
    }

    /// <summary>What a compensation request's worked time is read from (DependOn): the attendance or a mission permission.</summary>
    public enum CompensationDependOn
    {
        Attendance = 0,
        MissionPermissions = 1
    }

    /// <summary>The setting WFCheckDayOffDependOn: how a compensated day is known to be a day off.</summary>
    public enum WorkFlowDependOn
    {
        DontDependOnAnything = 0,
        Attendance = 1,
        BlankField = 2
    }

    /// <summary>What a compensation is paid with (the request's AllowanceType, as CommonHelper.GetAllowanceType lists it).</summary>
    public enum CompensationAllowanceTypesEnum
    {
        Money = 0,
        Leave = 1,
        Time = 2
    }

    /// <summary>The unit a compensation's factor applies to (WF_FactorType); any other code is a fixed amount.</summary>
    public enum CompensationRequestDayFactorTypes
    {
        Hour = 1,
        Minute = 2,
        Day = 3
    }

    /// <summary>A compensation type's WorkingHourExchangeCode (CommonHelper.GetWorkingHourExchange).</summary>
    public enum WorkingHourExchange
    {
        Days = 1,
        Hours = 2,
        AllHours = 3
    }

    /// <summary>The fingerprint signature screen's mail templates (codes of EmailTemplate).</summary>
    public enum EmailTemplatesCodes
    {
        FingerPrintRequestSignatures = 36201,
        FingerPrintRequestApproved = 36202,
        FingerPrintRequestRejected = 36203
    }

    /// <summary>The compensation signature screen's privileges (the code its sibling screen checks).</summary>
    public static class Operations
    {
        public const int InboxCompensationRequestForADayOfRest = 3383;
        public const int SaveCompensationRequestForADayOfRestSignature = 3383;
        public const int SaveMultipleCompensationRequestForADayOfRestSignatures = 3383;
    }
}
