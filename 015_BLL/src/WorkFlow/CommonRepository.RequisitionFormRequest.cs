using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.ERP.INV;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The inventory lists a requisition form request picks from. Tables assumed: Inv.Customer (CustomerCode, Name, Arabic_Name),
    /// Inv.Store, Inv.ItemUnit, Inv.ItemCard, Inv.ItemCardUnit (ItemCardCode, ItemUnitCode) and Inv.ItemStoreBalance
    /// (StoreCode, ItemCardCode, Balance).
    /// </summary>
    public partial class CommonRepository
    {
        public List<LookupModel> GetCustomers()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<LookupModel>(
                    "SELECT CustomerCode AS LookupCode, Name AS LookupName, Arabic_Name AS LookupNameAr FROM Inv.Customer ORDER BY Name").ToList();
        }

        public List<StoreModel> GetStores()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<StoreModel>("SELECT StoreCode, StoreSerial, Name, Arabic_Name FROM Inv.Store ORDER BY Name").ToList();
        }

        /// <summary>The units of an item; every unit when no item is given.</summary>
        public List<ItemUnitModel> GetUnits(int? itemCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<ItemUnitModel>(
                    "SELECT u.ItemUnitCode, u.Name, u.Arabic_Name FROM Inv.ItemUnit u WHERE @itemCode IS NULL OR EXISTS " +
                    "(SELECT 1 FROM Inv.ItemCardUnit c WHERE c.ItemUnitCode = u.ItemUnitCode AND c.ItemCardCode = @itemCode) ORDER BY u.Name", new { itemCode }).ToList();
        }

        /// <summary>The items that have a balance in the store.</summary>
        public List<ItemCardModel> GetItemsByStoreCode(int storeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<ItemCardModel>(
                    "SELECT i.ItemCardCode, i.ItemCardSerial, i.Name, i.Arabic_Name, i.DefaultItemUnitCode FROM Inv.ItemCard i WHERE EXISTS " +
                    "(SELECT 1 FROM Inv.ItemStoreBalance b WHERE b.ItemCardCode = i.ItemCardCode AND b.StoreCode = @storeCode AND b.Balance > 0) ORDER BY i.Name",
                    new { storeCode }).ToList();
        }

        /// <summary>The names (comma separated) of the lines asking more than the store's balance of the item; empty when all fit.</summary>
        public string GetItemsNotMatchQuantity(int? storeCode, IEnumerable<StoreTransactionRequestsDetailsModel> details)
        {
            var lines = details.ToList();
            if (lines.Count == 0)
                return string.Empty;

            using (var connection = new SqlConnection(ConnectionString))
            {
                var balances = connection.Query<(int ItemCardCode, double Balance)>(
                    "SELECT ItemCardCode, SUM(Balance) AS Balance FROM Inv.ItemStoreBalance WHERE StoreCode = @storeCode AND ItemCardCode IN @codes GROUP BY ItemCardCode",
                    new { storeCode, codes = lines.Select(l => l.ItemCode).Distinct().ToList() }).ToDictionary(b => b.ItemCardCode, b => b.Balance);
                return string.Join(", ", lines.Where(l => !balances.TryGetValue(l.ItemCode, out double balance) || l.Quantity > balance)
                    .Select(l => l.ItemName ?? l.ItemCode.ToString()));
            }
        }
    }
}
