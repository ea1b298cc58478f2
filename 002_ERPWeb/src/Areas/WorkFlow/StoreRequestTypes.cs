namespace ERPWeb.Areas.WorkFlow
{
    /// <summary>The store request screen's JSON answer: whether the action succeeded (Status) and the message to show.</summary>
    public class StoreRequestResult<T>
    {
        public StoreRequestResult(T status, string message = null)
        {
            Status = status;
            Message = message;
        }

        public T Status { get; }

        public string Message { get; }
    }

    /// <summary>The state of an inventory store transaction issued for a store request (StoreTransactionMasterModel.TransactionStatus).</summary>
    public enum TransactionStatus
    {
        Pending = 0,
        Accepted = 1,
        Refused = 2
    }

    /// <summary>The workflow user type of the store keepers' step (WF_TrackDetail.UserTypeId): the users of the store the items are taken from.</summary>
    public enum UserType
    {
        StoreKeeper = 16
    }
}
