namespace Models.WorkFlow
{
    /// <summary>A penalty signer's reply (PenaltyRequestSignatureModel.Approved), as RequestSignatureReply numbers it.</summary>
    public enum ApprovedType : byte
    {
        Pending = 0,
        Approved = 1,
        HardReject = 2,
        InverseApproval = 3
    }

    /// <summary>
    /// A penalty signature row's Turn as the signature screen checks it: AllreadyApproved (1) once signed, YourTurn (2) while a
    /// earlier step has still to sign (the screen refuses it as "not your turn yet"); 0 is the signer's turn.
    /// </summary>
    public enum SignatureTurn
    {
        Current = 0,
        AllreadyApproved = 1,
        YourTurn = 2
    }

    /// <summary>The penalty signature mails (EmailTemplateTypeCode): the first commit writes no number.</summary>
    public enum EmailTemplateEnum
    {
        NewPenaltyRequest = 50111,
        ApprovedPenaltyRequest = 50112,
        RejectedPenaltyRequest = 50113
    }

    /// <summary>Push notices of the penalty signature screen (mobile notification templates).</summary>
    public enum NotificationTemplateEnum
    {
        SignatoryNotificationApproved = 50121,
        SignatoryNotificationHardReject = 50122,
        ApprovedNotification = 50123
    }

    /// <summary>The user type that names a signer by its user code (any type does: EmployeeRepository.GetEmployeeByUserType reads the user).</summary>
    public enum DashboardUserTypes
    {
        SuperAdmin = 15
    }
}

namespace Models.WorkFlow
{
    /// <summary>The penalty request screen's signature states: a new row is NotApprovedYet (RequestSignatureReply.None).</summary>
    public static class Common
    {
        public enum ApprovedStatus : byte
        {
            NotApprovedYet = 0
        }
    }
}
