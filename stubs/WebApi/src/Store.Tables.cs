// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): items whose table the site itself reads are
// kept in that branch table, named by their model (Attendance/FingerAreaProject: FingerAreaProjectsModel, table
// FingerAreaProjects, which the finger areas' upload checks the projects' codes in; Recruitment/RecruitJob's online columns:
// RecruitJobOnlineColumnModel, table RecruitJobOnlineColumn, which the job search reads), or in the table given (Workflow/
// FinancialPaymentType: FinancialPaymentTypeModel, table WF_FinancialPaymentType, whose types the HR financial payment request
// offers, and the fingerprint and compensation types, WF_FingerPrintType and WF_CompensationAllowanceType, which their requests
// read; ERP/WfEmployeeTrack: ApiEmployeeTrackModel, table WF_EmployeeTrack, the employees' tracks the approval chain files
// requests on, their track names added by Store.Lookups.cs): its rows, in the model's columns the table has, are
// the family's items of the model for every read (selected and shaped by the generic rule, Store.Select.cs); a save of the model
// adds a row (its key, the table's first column, from the table) or, keyed, edits the columns it carries, a list naming one parent
// (Store.cs, ParentOf) takes the place of the parent's rows, and a delete removes the row. Other posts (the projects' file
// uploads) are left to the generic store. Null leaves the route to it.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public partial class Store
    {
        /// <summary>The family's rows of the table its model names, written first where the request saves or deletes one; null where the generic store answers.</summary>
        private string Table(Route route, string[] ids, string scope, Dictionary<string, string> keys, JToken body, string connectionString, string model, string table = null)
        {
            string code = keys.Values.FirstOrDefault();
            table = table ?? model.Substring(0, model.Length - "Model".Length);
            var family = _families[scope + "|" + route.Family];
            using (var connection = new SqlConnection(connectionString))
            {
                List<string> kept;
                using (var reader = connection.ExecuteReader("SELECT TOP 0 * FROM " + table))
                    kept = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                string key = kept[0];
                var columns = PropertyInfosOf(model).Where(p => p.Name != key && (p.PropertyType.IsValueType || p.PropertyType == typeof(string))
                    && kept.Contains(p.Name, StringComparer.OrdinalIgnoreCase)).Select(p => p.Name).ToList();
                int changed = -1;
                var added = new List<string>();
                if (route.Kind == "remove")
                    changed = connection.Execute("DELETE FROM " + table + " WHERE " + key + " = @code", new { code = int.TryParse(code, out int removed) ? removed : 0 });
                else if (route.Kind == "write" && route.BodyElement == model && body is JObject item)
                {
                    code = code ?? (IsEmpty(Get(item, key)) ? null : Get(item, key).ToString());
                    var values = Values(columns, item, out var posted);
                    if (code == null)
                        code = Insert(connection, table, columns, item);
                    else if (int.TryParse(code, out int edited))
                    {
                        values.Add(key, edited);
                        changed = posted.Count == 0 ? 1 : connection.Execute("UPDATE " + table + " SET " + string.Join(", ", posted.Select(c => c + " = @" + c)) + " WHERE " + key + " = @" + key, values);
                    }
                }
                else if (route.Kind == "write" && route.BodyElement == model && body is JArray list && ParentOf(route, ids, list) is string[] parent)
                {
                    connection.Execute("DELETE FROM " + table + " WHERE " + string.Join(" AND ", parent.Select(c => c + " = @" + c)), Values(parent.ToList(), (JObject)list.First, out _));
                    added.AddRange(list.OfType<JObject>().Select(p => Insert(connection, table, columns, p)));
                }
                else if (route.Kind != "read")
                    return null;
                family.Items.RemoveAll(p => p.Type == model);
                family.Items.AddRange(connection.Query("SELECT " + string.Join(", ", new[] { key }.Concat(columns)) + " FROM " + table + " ORDER BY " + key)
                    .Cast<IDictionary<string, object>>().Select(p => new Item { Data = JObject.FromObject(p), Type = model }));
                if (changed == 0)
                    throw new NotFound("No " + route.Family.Split('/').Last() + " " + code);
                if (route.Kind == "read")
                    return null;
                if (added.Count > 0)
                    return new JArray(family.Items.Where(p => p.Type == model && added.Any(c => Same(Get(p.Data, key), c))).Select(p => p.Data.DeepClone())).ToString(Formatting());
                return route.Shape == "bool" ? "true" : family.Items.FirstOrDefault(p => Same(Get(p.Data, key), code))?.Data.ToString(Formatting()) ?? string.Empty;
            }
        }

        /// <summary>The rows of a branch table (a type the request's details carry, read where no read of its family has been kept yet).</summary>
        private static List<JObject> TableRows(string table, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
                return connection.Query("SELECT * FROM " + table).Cast<IDictionary<string, object>>().Select(p => JObject.FromObject(p)).ToList();
        }

        /// <summary>The values of the columns the item carries (posted).</summary>
        private static DynamicParameters Values(List<string> columns, JObject item, out List<string> posted)
        {
            var values = new DynamicParameters();
            posted = columns.Where(c => Get(item, c) != null).ToList();
            foreach (var column in posted)
                values.Add(column, (Get(item, column) as JValue)?.Value);
            return values;
        }

        /// <summary>A new row of the item's columns (those it carries); its key.</summary>
        private static string Insert(SqlConnection connection, string table, List<string> columns, JObject item)
        {
            var values = Values(columns, item, out var posted);
            return connection.ExecuteScalar<int>("INSERT INTO " + table + " (" + string.Join(", ", posted) + ") VALUES (" + string.Join(", ", posted.Select(c => "@" + c))
                + "); SELECT CAST(SCOPE_IDENTITY() AS INT)", values).ToString();
        }
    }
}
