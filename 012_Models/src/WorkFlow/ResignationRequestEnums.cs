namespace Models.WorkFlow
{
    /// <summary>A resignation signer's reply (ResignationRequestSignatureModel.Approved), as RequestSignatureReply numbers it.</summary>
    public enum Approvel : byte
    {
        Pending = 0,
        Approved = 1,
        Reject = 2,
        Inverse = 3
    }

    /// <summary>A new signature row's reply: Created, none yet.</summary>
    public enum Status : byte
    {
        Created = 0
    }

    /// <summary>Push notices of the resignation signature screen (mobile notification templates).</summary>
    public enum FirebaseNotificationTemplate
    {
        ResignationRequestApproved = 50101,
        ResignationRequestRefused = 50102,
        ResignationRequestApprovedAll = 50103,
        DisclaimerRequestPending = 50104
    }

    /// <summary>The resignation signature screen's privileges (the first commit writes no number: 3293-3296).</summary>
    public enum SubSystems
    {
        WFResignationRequestSignature = 3293,
        WFResignationRequestSignatureApprove = 3294,
        WFResignationRequestSignatureSave = 3295,
        WFResignationRequestSignatureMultiSave = 3296
    }

    /// <summary>An employee's nationality as the resignation's notice days read it (column Nationality.NationalityType).</summary>
    public enum NationalityType
    {
        Local = 1,
        Foreign = 2
    }

    /// <summary>The settings (ConfigParameter keys) the resignation screens read by name.</summary>
    public static class DBConfigParameters
    {
        public const string WFAddDisclaimerRequestAfterResignationApproval = "WFAddDisclaimerRequestAfterResignationApproval";
    }
}

namespace Models.WorkFlow
{
    /// <summary>The track's steps as the request screens' push notices name them: ThisEmployee, the first signer's step.</summary>
    public static class Track
    {
        public enum StepNumber
        {
            ThisEmployee = 1
        }
    }
}
