namespace Models.AdminComm
{
    /// <summary>The transaction lists a screen can be opened from.</summary>
    public static class UserSourcePages
    {
        public enum SourcePage
        {
            TransactionsReceived = 1,
            TransactionsSent = 2
        }
    }
}
