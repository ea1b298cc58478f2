using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The statuses of the transactions (table AC_TransactionStatus): fixed rows whose names and visibility are edited.</summary>
    public class TransactionStatusRepository : AdminCommTableRepository<TransactionStatusModel>
    {
        public TransactionStatusRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string Table => "AC_TransactionStatus";

        protected override string CodeColumn => "TransactionStatusCode";

        protected override string[] Columns => new[] { "Name", "Arabic_Name", "IsVisible" };
    }
}
