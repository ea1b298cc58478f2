using System.Collections.Generic;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The categories of the transactions (table AC_TransactionCategory).</summary>
    public class TransactionCategoryRepository : AdminCommTableRepository<TransactionCategoryModel>
    {
        public TransactionCategoryRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string Table => "AC_TransactionCategory";

        protected override string CodeColumn => "TransactionCategoryCode";

        /// <summary>-1: a transaction is of this category.</summary>
        protected override (string Table, string Column, int Result)[] UsedBy => new[] { ("AC_Transaction", "TransactionCategoryCode", -1) };

        public List<TransactionCategoryModel> GetTransactionCategories() => GetAllByName();
    }
}
