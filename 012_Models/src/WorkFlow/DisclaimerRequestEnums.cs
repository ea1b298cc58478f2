namespace Models.WorkFlow
{
    /// <summary>
    /// Push notice templates (codes of the mobile notification templates) of the disclaimer and combined vacation signature
    /// screens, as int codes (the combined vacation screen assigns them to int fields uncast). The first commit writes no number.
    /// </summary>
    public static class MobileNotificationTemplate
    {
        public const int DisclaimerRequestApprove = 50071;
        public const int DisclaimerRequestReject = 50072;
        public const int DisclaimerRequestFinalApprove = 50073;
        public const int DisclaimerRequestFirstSignCreated = 50074;
        public const int DisclaimerRequestSignApprove = 50075;
        public const int DisclaimerRequestSignRejected = 50076;
        public const int RequestFirstSignCreated = 50077;
        public const int RequestSignApprove = 50078;
        public const int RequestSignRejected = 50079;
        public const int RequestApprove = 50080;
        public const int RequestRejected = 50081;
    }

    /// <summary>A disclaimer signer's reply (DisclaimerRequestSignatureModel.Approved), as RequestSignatureReply numbers it.</summary>
    public enum SignatureStatus : byte
    {
        Pending = 0,
        Approved = 1,
        Rejected = 2,
        RejectWithInverse = 3
    }

    /// <summary>Which disclaimer mail a reply sends: InProgress to the next signer, then the approval or the refusal.</summary>
    public enum RequestSigsStatus : byte
    {
        InProgress = 0,
        FinalApproved = 1,
        Rejected = 2
    }

    /// <summary>The disclaimer signature mails (EmailTemplateTypeCode): the first commit writes no number.</summary>
    public enum EmailTemplateAction
    {
        DisclaimerRequestResignationOperations = 50091,
        DisclaimerRequestResignationApproval = 50092,
        DisclaimerRequestResignationrejected = 50093
    }

    /// <summary>The disclaimer signature screen's function codes (privileges), as its Save action checks 3292.</summary>
    public enum WFSystemFunctionCode
    {
        DisclaimerRequestSignature_Index = 3290,
        DisclaimerRequestSignature_Save = 3291
    }
}
