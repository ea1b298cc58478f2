namespace Models.AdminComm
{
    /// <summary>The members of a transaction status that its screen edits.</summary>
    public partial class TransactionStatusModel
    {
        /// <summary>Whether the status is offered in the lists.</summary>
        public bool IsVisible { get; set; }
    }
}
