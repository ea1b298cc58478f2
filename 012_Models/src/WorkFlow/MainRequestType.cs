namespace Models.WorkFlow
{
    /// <summary>
    /// What a master request is (ApiMasterRequestsModel.MainType): the original request raised by the employee (0) or the
    /// cancel request of one (1, ApiMasterRequestsModel's cancel factory).
    /// </summary>
    public enum MainRequestType : byte
    {
        OriginalRequest = 0,
        CancelRequest = 1
    }
}
