/*
 * Gives privileged users a SQL console over the branch database. Index lists the schemas,
 * GetTables and GetColumName feed the table and column pickers, and RunQuary executes the typed
 * text and renders the resulting rows. RunQuary first screens UPDATE and DELETE text for a WHERE
 * clause, then runs the original text on the connection held in con. It loads the rows into a
 * DataTable and records the query, the client-local run time and the user in the history table.
 * Any exception is shown through the _Error partial with its message.
 */
using System;
using BLL.Common;
using Models.Base;
using Models.Common;
using Models.Common.Resources;
using ERPWeb.Helper;
using System.Data;
using System.Data.SqlClient;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

namespace ERPWeb.Controllers
{
    public class SqlInterfaceController : BaseController
    {

        /// <summary>
        /// con and sqlcmd hold the connection and command that RunQuary uses.
        /// </summary>
        SqlConnection con = new SqlConnection();
        SqlCommand sqlcmd = new SqlCommand();
        SqlDataAdapter da = new SqlDataAdapter();
        DataTable dt = new DataTable();

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)CommonPrivileges.PvSqlInterface))
            {
                return View(UnAuthorized);
            }

            var repo = new SqlInterfaceTabelNameRepository(ConnectionString, CurrentLanguage);
            
            ViewBag.SchemaNames = repo.GetAllSchemas();
            
            return View();
        }

        [HttpPost]
        public ActionResult GetTables(int schemaId = 1)
        {
            var repo = new SqlInterfaceTabelNameRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetAllTables(schemaId);
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult GetColumName(string lbxTabelName)
        {
            var repo = new SqlInterfaceTabelNameRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetCoulmnByTabelName(lbxTabelName);
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult RunQuary(string textquary)
        {
            if (!CheckAuthorization((int)CommonPrivileges.PvSqlInterface))
            {
                return View(UnAuthorized);
            }

            try
            {
                // validate if its update or delete this need to have where to avoid updating all records
                string q = textquary.ToLower();
                if (q.Contains("update") || q.Contains("delete"))
                {
                    if (!q.Contains("where"))
                        return PartialView("_Error", SqlInterfaceRes.MsgCantRunUpdateQueryWithoutWhere);

                    if (q.Contains("="))
                    {
                        var seperator = "where";
                        // Only the text after the first "where" is examined, and within it only
                        // the first "=".
                        var whereWord = q.Split(new[] { seperator }, StringSplitOptions.None)[1];


                        var sp = whereWord.Split('=');
                        var left = sp[0].ToLower();
                        var right = sp[1];
                        var spaces = right.Split(' ');
                        var rightAfterSpace = spaces[0].ToLower();

                        // For "delete from t where 1=1", the left side "1" equals the first token
                        // on the right "1", so the query is rejected. For "where id = 5", the
                        // right side " 5" splits into an empty first token, which differs from
                        // "id", so the query is allowed.
                        if (left.Trim() == rightAfterSpace.Trim())
                            return PartialView("_Error", SqlInterfaceRes.MsgCantRunUpdateQueryWithoutWhere);
                    }


                }

                if ((q.Contains("update") || q.Contains("delete")) && !q.Contains("where"))
                    return PartialView("_Error", SqlInterfaceRes.MsgCantRunUpdateQueryWithoutWhere);

                con.ConnectionString = ConnectionString;

                con.Open();


                SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(con.ConnectionString);
                string dbName = connectionStringBuilder.InitialCatalog;

                sqlcmd = new SqlCommand(textquary, con);
                sqlcmd.CommandType = CommandType.Text;
                var reader = sqlcmd.ExecuteReader();


                var query = new DataTable();
                // Load reads the whole result while the connection is still open, which is why
                // Close comes after it.
                query.Load(reader);

                con.Close();

                var repo = new SqlInterfaceTabelNameRepository(ConnectionString, CurrentLanguage);
                // History is written only after the query runs without an exception, with the time
                // taken from UTC through GetClientDateTime.
                var model = new SqlInterfaceHistoryModel()
                {
                    Quary = textquary,
                    RunDate = GetClientDateTime(DateTime.UtcNow),
                    RunBy = CurrentUser.UserCode
                };

                repo.AddSqlInterfaceHistory(model);

                return PartialView("_Data", query);
            }
            catch (Exception ex)
            {
                // The exception message goes to the _Error partial, and no history entry is added.
                return PartialView("_Error", ex.Message);
            }
        }
    }
}
