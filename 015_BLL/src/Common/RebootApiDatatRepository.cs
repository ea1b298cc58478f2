using BLL.Base;

namespace BLL.Common
{
    /// <summary>Removes the data that the inventory and budget modules keep in the branch database, for the system reboot screen.</summary>
    public class RebootApiDatatRepository
    {
        private readonly string connectionString;

        public RebootApiDatatRepository(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>The rows deleted.</summary>
        public int DeleteApiInventoryData() =>
            TableCleaner.DeleteAll(connectionString, new[] { "InventoryTransactionDetail", "InventoryTransaction", "InventoryItem" });

        /// <summary>The rows deleted.</summary>
        public int DeleteApiBudgetData() =>
            TableCleaner.DeleteAll(connectionString, new[] { "BudgetActualCost", "BudgetItem" });
    }
}
