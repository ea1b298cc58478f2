namespace Models.WorkFlow
{
    /// <summary>
    /// The state a workflow request's flags hold (MainType, DepartmentApproval, HRApproval, a signer's Approved):
    /// 0 nothing decided (a new request stands as it was sent), 1 approved, 2 refused - the same values as
    /// Models.Base.RequestSignatureReply.
    /// </summary>
    public enum RequestState : byte
    {
        NotComplete = 0,
        Accepted = 0,
        Approved = 1,
        Refused = 2
    }
}
