namespace Models.WorkFlow
{
    /// <summary>
    /// Push notice templates (codes of the mobile notification templates) of the disclaimer and combined vacation signature
    /// screens. The first commit writes no number: block 50071 of MobileNotificationTemplateCodes.
    /// </summary>
    public enum MobileNotificationTemplate
    {
        DisclaimerRequestApprove = 50071,
        DisclaimerRequestReject = 50072,
        DisclaimerRequestFinalApprove = 50073,
        DisclaimerRequestFirstSignCreated = 50074,
        DisclaimerRequestSignApprove = 50075,
        DisclaimerRequestSignRejected = 50076,
        RequestFirstSignCreated = 50077,
        RequestSignApprove = 50078,
        RequestSignRejected = 50079,
        RequestApprove = 50080,
        RequestRejected = 50081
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

    /// <summary>The disclaimer signature mails (EmailTemplateTypeCode): the first commit writes no number, block 50091.</summary>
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
