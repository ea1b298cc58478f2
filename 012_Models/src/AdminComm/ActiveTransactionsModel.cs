using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>The open incoming and outgoing transactions the top bar shows.</summary>
    public class ActiveTransactionsModel
    {
        public List<TransactionModel> ActiveTransactions { get; set; }
    }
}
