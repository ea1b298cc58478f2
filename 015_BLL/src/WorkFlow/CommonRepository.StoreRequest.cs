using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.WorkFlow
{
    public partial class CommonRepository
    {
        /// <summary>The vendors (table Inv.Vendor).</summary>
        public List<VendorModel> GetVendors()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VendorModel>("SELECT VendorCode, Name, Arabic_Name FROM Inv.Vendor ORDER BY VendorCode").ToList();
            }
        }
    }
}
