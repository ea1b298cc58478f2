namespace Models.Base
{
    /// <summary>
    /// A signer's reply on a request signature (ApiMasterRequestsSignatureModel.Approved): None while no reply is chosen
    /// (and, for the mails, the notice to the next signer), Approved, Rejected. MasterRequest.DepartmentApproval uses Approved
    /// once the track's last signature is given.
    /// </summary>
    public enum RequestSignatureReply : byte
    {
        None = 0,
        Approved = 1,
        Rejected = 2,
        // Returned to the creator for changes (the change section/department signature mails it).
        Return = 3,
        // Seen by the signer, who sets the verdict on each target and passes it on (target request signature). The first commit
        // writes no number, so the next free value.
        Reset = 4
    }
}
