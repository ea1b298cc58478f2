// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): the workflow set-up its backend keeps in the
// branch database, written from their callers (the 002 WorkFlow controllers and models):
// - the request types (ERP/RequestType: RequestTypeApi, the signature screens' Index, the settings and closing-date forms)
//   are the branch database's WF_RequestType rows, the table the site's own RequestType screen and the approval chain read:
//   every read finds each row there (its name in the session's language, its e-mail and comment settings), a new request type
//   is added there and takes its id from it, an edit writes its columns there and a delete removes it; what the table has no
//   column for (e.g. the monthly closing date, the e-mail escalation set-up) stays with the posted items;
// - the tracks (Workflow/WfTrack: TrackApi's list, form, save and delete, the tracks a request type offers) are WF_Track's
//   rows, which the approval chain and the employees' track screens read; a track saved there takes its id from the table.
//   Its steps (WF_TrackDetail) are not written here: the track model TrackApi posts carries none. Its options check
//   (CheckTrackOptions) is the generic check (Store.cs) on those rows.
// Its answers stand before the generic store's (Store.cs); null leaves the route to it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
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
        private string AnswerSetup(Route route, string[] ids, string scope, string actionBy, Dictionary<string, string> keys, NameValueCollection query,
            JToken body, string connectionString, Languages language)
        {
            if (connectionString != null && string.Equals(route.Family, "Workflow/WfTrack", StringComparison.OrdinalIgnoreCase))
                return Tracks(route, keys, query, body, connectionString, language);
            if (connectionString == null || !string.Equals(route.Family, "ERP/RequestType", StringComparison.OrdinalIgnoreCase))
                return null;
            var family = _families[scope + "|" + route.Family];
            string key = keys.Values.FirstOrDefault();
            using (var connection = new SqlConnection(connectionString))
            {
                if (route.Kind == "remove" && int.TryParse(key, out int removed))
                {
                    bool deleted = connection.Execute("DELETE FROM WF_RequestType WHERE RequestTypeId = @removed", new { removed }) > 0;
                    SeedRequestTypes(family, connection, language);
                    return deleted ? "true" : throw new NotFound("No RequestType " + removed);
                }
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

        private const string TrackColumns = "SELECT TrackId, TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault, SkippSendEmailAfterTrack, IsOverloadBudget FROM WF_Track ";

        /// <summary>The tracks of WF_Track (TrackApi's list and form, the tracks a request type or a screen offers); their max-days tracks stay generic.</summary>
        private static string Tracks(Route route, Dictionary<string, string> keys, NameValueCollection query, JToken body,
            string connectionString, Languages language)
        {
            string key = keys.Values.FirstOrDefault();
            using (var connection = new SqlConnection(connectionString))
            {
                Func<string, object, List<JObject>> rows = (sql, values) => connection.Query(TrackColumns + sql, values).Cast<IDictionary<string, object>>().Select(p => JObject.FromObject(p)).ToList();
                switch (route.Action)
                {
                    case "GetWfTrackSearch":
                        return Page(rows("ORDER BY TrackId", null), body);
                    case "" when route.Kind == "read":
                        return new JArray(rows("ORDER BY TrackId", null)).ToString(Formatting());
                    case "GetTracksByRequestTypeisOverload":
                        return new JArray(new BLL.WorkFlow.TrackRepository(connectionString, language).GetTracksByRequestType(int.TryParse(query["requestTypeId"], out int type) ? type : 0,
                            string.Equals(query["isOverloadBudget"], "true", StringComparison.OrdinalIgnoreCase)).Select(JObject.FromObject)).ToString(Formatting());
                    case "GetForSave":
                        // the track (a new one: empty) and the user types its steps may take
                        var track = int.TryParse(query["id"], out int id) ? rows("WHERE TrackId = @id", new { id }).FirstOrDefault() : null;
                        var userTypes = connection.Query("SELECT UserTypeId AS UserTypeCode, Name, Arabic_Name, HaveEmployee FROM WF_UserType ORDER BY UserTypeId").Cast<IDictionary<string, object>>();
                        return new JObject { ["TrackNavigation"] = track ?? new JObject(), ["usertTypeNavigation"] = new JArray(userTypes.Select(p => JObject.FromObject(p))) }.ToString(Formatting());
                    case "SaveTrack":
                    case "" when route.Kind == "write":
                        var data = body as JObject ?? new JObject();
                        var values = new
                        {
                            id = int.TryParse(key, out int edited) ? edited : (int?)null,
                            type = (int?)Get(data, "RequestTypeId") ?? 0,
                            isDefault = (bool?)Get(data, "IsDefault") ?? false,
                            skipMail = (bool?)Get(data, "SkippSendEmailAfterTrack") ?? false
                        };
                        int saved = values.id ?? 0;
                        if (values.id == null)
                            saved = connection.ExecuteScalar<int>("INSERT INTO WF_Track (RequestTypeId, IsDefault, SkippSendEmailAfterTrack) VALUES (@type, @isDefault, @skipMail); "
                                + "SELECT CAST(SCOPE_IDENTITY() AS INT)", values);
                        else if (connection.Execute("UPDATE WF_Track SET RequestTypeId = @type, IsDefault = @isDefault, SkippSendEmailAfterTrack = @skipMail WHERE TrackId = @id", values) == 0)
                            throw new ChainRefusal("No track " + values.id);
                        return rows("WHERE TrackId = @saved", new { saved }).First().ToString(Formatting());
                    case "CheckTrackOptions":
                        return Check(new[] { "TrackId" }, rows("ORDER BY TrackId", null), query, body);
                    case "DeleteTrack":
                        int removed = int.TryParse(key, out int k) ? k : 0;
                        connection.Execute("DELETE FROM WF_TrackDetail WHERE TrackId = @removed", new { removed });
                        return connection.Execute("DELETE FROM WF_Track WHERE TrackId = @removed", new { removed }) > 0 ? "true" : "false";
                    default:
                        return null;
                }
            }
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
