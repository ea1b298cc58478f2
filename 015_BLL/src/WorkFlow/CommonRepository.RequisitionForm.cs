using System.Data.SqlClient;
using Dapper;
using Models.ERP.INV;

namespace BLL.WorkFlow
{
    /// <summary>The inventory names a requisition form request shows (tables Inv.ItemCard, Inv.ItemUnit, Inv.Store assumed).</summary>
    public partial class CommonRepository
    {
        public ItemCardModel GetItem(int itemCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ItemCardModel>(
                    "SELECT ItemCardCode, Name, Arabic_Name, DefaultItemUnitCode FROM Inv.ItemCard WHERE ItemCardCode = @itemCode", new { itemCode });
            }
        }

        /// <summary>The unit of the given code.</summary>
        public ItemUnitModel GetAllUnits(int unitCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ItemUnitModel>(
                    "SELECT ItemUnitCode, Name, Arabic_Name FROM Inv.ItemUnit WHERE ItemUnitCode = @unitCode", new { unitCode });
            }
        }

        public StoreModel GetStoreById(int? storeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<StoreModel>(
                    "SELECT StoreCode, Name, Arabic_Name FROM Inv.Store WHERE StoreCode = @storeCode", new { storeCode });
            }
        }
    }
}
