// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): the workflow set-up its backend keeps in the
// branch database, written from their callers (the 002 WorkFlow controllers and models):
// - the request types (ERP/RequestType: RequestTypeApi, the signature screens' Index, the settings and closing-date forms)
//   are the branch database's WF_RequestType rows, the table the site's own RequestType screen and the approval chain read:
//   every read finds each row there (its name in the session's language, its e-mail and comment settings), a new request type
//   is added there and takes its id from it, an edit writes its columns there and a delete removes it; what the table has no
//   column for (e.g. the monthly closing date, the e-mail escalation set-up) stays with the posted items.
// Its answers stand before the generic store's (Store.cs); null leaves the route to it.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public partial class Store
    {
        private const string RequestTypeElement = "ApiRequestTypeModel";

        /// <summary>The backend's set-up kept in the branch database for the route, or null where the generic store answers.</summary>
        private string AnswerSetup(Route route, string[] ids, string scope, string actionBy, Dictionary<string, string> keys, JToken body,
            string connectionString, Languages language)
        {
            if (connectionString == null || !string.Equals(route.Family, "ERP/RequestType", StringComparison.OrdinalIgnoreCase))
                return null;
            var family = _families[scope + "|" + route.Family];
            string key = keys.Values.FirstOrDefault();
            using (var connection = new SqlConnection(connectionString))
            {
                if (route.Kind == "remove" && int.TryParse(key, out int removed))
                    connection.Execute("DELETE FROM WF_RequestType WHERE RequestTypeId = @removed", new { removed });
                if (route.Kind == "write" && route.BodyElement == RequestTypeElement && route.Action != "TestSendEmailTo")
                {
                    var posted = body is JArray array ? array.OfType<JObject>().ToList() : body is JObject one ? new List<JObject> { one } : new List<JObject>();
                    // a new request type takes its id from the table
                    foreach (var data in posted.Where(p => key == null && IsEmpty(Get(p, "RequestTypeId"))))
                        data[PropertyName(data, "RequestTypeId")] = connection.ExecuteScalar<int>("INSERT INTO WF_RequestType (RequestTypeName, RequestTypeNameEn) "
                            + "VALUES (@name, @name); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { name = (string)Get(data, "RequestTypeName") });
                    SeedRequestTypes(family, connection, language);
                    string answer = Write(route, ids, family, key, body, actionBy);
                    foreach (var id in posted.Select(p => key ?? Get(p, "RequestTypeId")?.ToString()).Where(p => p != null).Distinct())
                    {
                        var item = family.Items.FirstOrDefault(p => p.Type == RequestTypeElement && Same(Get(p.Data, "RequestTypeId"), id))?.Data;
                        if (item != null && int.TryParse(id, out int typeId))
                            connection.Execute("UPDATE WF_RequestType SET " + (language == Languages.Arabic ? "RequestTypeName" : "RequestTypeNameEn") + " = @name, "
                                + "IsEditable = @editable, SendEmailNotification = @send, SignatureApprovedCommentMandatory = @approvedComment, "
                                + "SignatureRefusedComentMandatory = @refusedComment, DisplayUserName = @displayUserName WHERE RequestTypeId = @id", new
                                {
                                    name = (string)Get(item, "RequestTypeName"),
                                    editable = (bool?)Get(item, "IsEditable") ?? false,
                                    send = (bool?)Get(item, "SendEmailNotification") ?? false,
                                    approvedComment = (bool?)Get(item, "SignatureApprovedCommentMandatory") ?? false,
                                    refusedComment = (bool?)Get(item, "SignatureRefusedComentMandatory") ?? false,
                                    displayUserName = (int?)Get(item, "DisplayUserName"),
                                    id = typeId
                                });
                    }
                    return answer;
                }
                SeedRequestTypes(family, connection, language);
            }
            return null;
        }

        /// <summary>The family's request types made those of WF_RequestType: each row's columns over its item (added where missing), items of rows gone removed.</summary>
        private static void SeedRequestTypes(Family family, SqlConnection connection, Languages language)
        {
            var rows = connection.Query("SELECT RequestTypeId, RequestTypeName, RequestTypeNameEn, IsEditable, SendEmailNotification, SignatureApprovedCommentMandatory, "
                + "SignatureRefusedComentMandatory, DisplayUserName FROM WF_RequestType ORDER BY RequestTypeId").Cast<IDictionary<string, object>>().ToList();
            var present = new HashSet<string>(rows.Select(p => Convert.ToString(p["RequestTypeId"])));
            family.Items.RemoveAll(p => p.Type == RequestTypeElement && !present.Contains(Get(p.Data, "RequestTypeId")?.ToString() ?? string.Empty));
            foreach (var row in rows)
            {
                int id = Convert.ToInt32(row["RequestTypeId"]);
                var item = family.Items.FirstOrDefault(p => p.Type == RequestTypeElement && Same(Get(p.Data, "RequestTypeId"), id.ToString()));
                if (item == null)
                    family.Items.Add(item = new Item { Data = new JObject { ["RequestTypeId"] = id }, Type = RequestTypeElement });
                var english = row["RequestTypeNameEn"] as string;
                item.Data[PropertyName(item.Data, "RequestTypeName")] = language == Languages.Arabic || string.IsNullOrEmpty(english) ? row["RequestTypeName"] as string : english;
                foreach (var name in new[] { "IsEditable", "SendEmailNotification", "SignatureApprovedCommentMandatory", "SignatureRefusedComentMandatory" })
                    item.Data[PropertyName(item.Data, name)] = row[name] != null && Convert.ToBoolean(row[name]);
                item.Data[PropertyName(item.Data, "DisplayUserName")] = row["DisplayUserName"] == null ? null : (int?)Convert.ToInt32(row["DisplayUserName"]);
                family.LastId = Math.Max(family.LastId, id);
            }
        }
    }
}
