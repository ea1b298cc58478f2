using System.Data;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>The Logo table a printed request's report reads (ID, Logo). The branch database keeps no logo picture: the row has none.</summary>
        protected DataTable GetLogo(int? locationCode)
        {
            var table = new DataTable("Logo");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Logo", typeof(byte[])).AllowDBNull = true;
            table.Rows.Add(locationCode.GetValueOrDefault(), null);
            return table;
        }
    }
}
