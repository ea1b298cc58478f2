// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): the work its backend does for some route
// families besides keeping what was posted, written from their callers (the 002 controllers and models):
// - a purchase order's / quotation's lines (PurchasesOrderDetails, PurchasesQuotationDetails) come back with the item
//   card and unit they name (PurchasesOrderDetailModel.ItemCard / ItemUnit, read by the edit forms), and its details
//   route answers the lines of the order or quotation keyed, not the orders;
// - item cards asked for by a comma-separated list of codes are those cards, each unit line holding its unit (ItemUnit);
// - a consolidated purchase request has a purchase order once an order or a comparison was saved from it, and no
//   longer when its order is deleted or moved to another request (UpdateHasPurchasesOrder); the quotation screen asks
//   it (GetHasPurchasesOrderForConslidatedPurchasesRequest) before letting a quotation of the request be edited;
// - the positions (BasicData/Position) are the branch database's Position table, read and edited there;
// - the finger-area projects (Attendance/FingerAreaProject) are the branch table FingerAreaProjects, a job's online columns
//   (Recruitment/RecruitJob) the table RecruitJobOnlineColumn (Store.Tables.cs).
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
        private readonly Dictionary<string, bool> _hasPurchasesOrder = new Dictionary<string, bool>();

        /// <summary>The backend's work for the route, or null where the generic store answers.</summary>
        private string AnswerWork(Route route, string[] ids, string scope, Dictionary<string, string> keys, NameValueCollection query,
            JToken body, string connectionString, Languages language)
        {
            switch (route.Family)
            {
                case "Inventory/PurchasesOrder":
                    return PurchaseLines(route, ids, scope, keys, query, body, "PurchasesOrderDetails", "PurchasesOrderCode");
                case "Inventory/PurchasesQuotation":
                    return PurchaseLines(route, ids, scope, keys, query, body, "PurchasesQuotationDetails", "PurchasesQuotationCode");
                case "ERP/ItemCard":
                    if (route.Action != "GetItemCardsByCodesList")
                        return null;
                    var codes = (query["itemCardCodes"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    return new JArray(Items(scope, "ERP/ItemCard").Where(p => codes.Any(c => Same(Get(p, "ItemCardCode"), c.Trim())))
                        .Select(p => WithUnits(scope, (JObject)p.DeepClone()))).ToString(Formatting());
                case "DistributionService/ConslidatedPurchasesRequest" when route.Action == "UpdateHasPurchasesOrder":
                    _hasPurchasesOrder[scope + "|" + query["id"]] = string.Equals(query["hasPurchasesOrder"], "true", StringComparison.OrdinalIgnoreCase);
                    return "true";
                case "Workflow/ConslidatedPurchasesRequest" when route.Action == "GetHasPurchasesOrderForConslidatedPurchasesRequest":
                    return _hasPurchasesOrder.TryGetValue(scope + "|" + query["conslidatedPurchasesRequestCode"], out bool has) && has ? "true" : "false";
                case "Attendance/FingerAreaProject":
                    return connectionString == null ? null : Table(route, ids, scope, keys, body, connectionString, "FingerAreaProjectsModel");
                case "Recruitment/RecruitJob" when route.BodyElement == "RecruitJobOnlineColumnModel" || route.AnswerElement == "RecruitJobOnlineColumnModel":
                    return connectionString == null ? null : Table(route, ids, scope, keys, body, connectionString, "RecruitJobOnlineColumnModel");
                case "BasicData/Position":
                    return connectionString == null ? null : Positions(route, keys, query, body as JObject, connectionString);
                default:
                    return null;
            }
        }

        /// <summary>An order's or quotation's lines (its details route), or the order itself (its read by key), each line with its item card and unit.</summary>
        private string PurchaseLines(Route route, string[] ids, string scope, Dictionary<string, string> keys, NameValueCollection query, JToken body,
            string lines, string code)
        {
            if (route.Kind != "read" || keys.Count == 0)
                return null;
            var family = _families[scope + "|" + route.Family];
            if (route.Shape == "list" && route.Action.EndsWith("Details"))
            {
                var owner = family.Items.Select(p => p.Data).FirstOrDefault(p => Matches(p, ids, null, keys.Values.First()));
                return new JArray(Lines(scope, owner, lines, code)).ToString(Formatting());
            }
            if (route.Shape != "item")
                return null;
            var answer = Read(route, ids, family, keys, query, body);
            if (string.IsNullOrEmpty(answer))
                return answer;
            var item = JObject.Parse(answer);
            item[PropertyName(item, lines)] = new JArray(Lines(scope, item, lines, code));
            return item.ToString(Formatting());
        }

        private IEnumerable<JObject> Lines(string scope, JObject owner, string lines, string code)
        {
            var cards = Items(scope, "ERP/ItemCard");
            var units = Items(scope, "ERP/ItemUnit");
            foreach (var line in (Get(owner, lines) as JArray ?? new JArray()).OfType<JObject>().Select(p => (JObject)p.DeepClone()))
            {
                line[PropertyName(line, code)] = Get(owner, code)?.DeepClone();
                var card = cards.FirstOrDefault(p => Same(Get(p, "ItemCardCode"), Get(line, "ItemCardCode")?.ToString()));
                // a line without its unit is in the card's default unit
                var unitCode = Get(line, "ItemUnitCode");
                if (IsEmpty(unitCode))
                    unitCode = (Get(card, "ItemCardUnit") as JArray)?.OfType<JObject>().FirstOrDefault(p => (bool?)Get(p, "IsDefault") == true)?["ItemUnitCode"];
                var unit = units.FirstOrDefault(p => Same(Get(p, "ItemUnitCode"), unitCode?.ToString()));
                line[PropertyName(line, "ItemCard")] = card?.DeepClone();
                line[PropertyName(line, "ItemUnit")] = unit?.DeepClone();
                yield return line;
            }
        }

        /// <summary>The card with each of its unit lines holding the unit it names.</summary>
        private JObject WithUnits(string scope, JObject card)
        {
            var units = Items(scope, "ERP/ItemUnit");
            foreach (var line in (Get(card, "ItemCardUnit") as JArray ?? new JArray()).OfType<JObject>())
                line[PropertyName(line, "ItemUnit")] = units.FirstOrDefault(p => Same(Get(p, "ItemUnitCode"), Get(line, "ItemUnitCode")?.ToString()))?.DeepClone();
            return card;
        }

        private List<JObject> Items(string scope, string familyName) =>
            _families.TryGetValue(scope + "|" + familyName, out var family) ? family.Items.Select(p => p.Data).ToList() : new List<JObject>();

        private const string PositionColumns = "SELECT PositionCode, Name, Arabic_Name, JobCategoryCode, MinimumSalary, MaximumSalary FROM Position ";

        /// <summary>The positions of the branch database: all, one by its code, those of a job category; a put edits one.</summary>
        private static string Positions(Route route, Dictionary<string, string> keys, NameValueCollection query, JObject body, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                if (route.Kind == "write" && body != null)
                {
                    var position = new
                    {
                        PositionCode = keys.Values.FirstOrDefault() ?? (string)Get(body, "PositionCode"),
                        Name = (string)Get(body, "Name"),
                        Arabic_Name = (string)Get(body, "Arabic_Name"),
                        JobCategoryCode = (int?)Get(body, "JobCategoryCode"),
                        MinimumSalary = (decimal?)Get(body, "MinimumSalary"),
                        MaximumSalary = (decimal?)Get(body, "MaximumSalary")
                    };
                    if (connection.Execute("UPDATE Position SET Name = @Name, Arabic_Name = @Arabic_Name, JobCategoryCode = @JobCategoryCode, MinimumSalary = @MinimumSalary, "
                        + "MaximumSalary = @MaximumSalary WHERE PositionCode = @PositionCode", position) == 0)
                        throw new ChainRefusal("No position " + position.PositionCode);
                    return Row(connection.Query(PositionColumns + "WHERE PositionCode = @PositionCode", new { position.PositionCode }).Cast<IDictionary<string, object>>().FirstOrDefault());
                }
                if (route.Kind != "read")
                    return null;
                if (route.Shape == "item")
                    return Row(connection.Query(PositionColumns + "WHERE PositionCode = @key", new { key = keys.Values.FirstOrDefault() }).Cast<IDictionary<string, object>>().FirstOrDefault());
                var rows = route.Action == "GetJobsByCategory"
                    ? connection.Query(PositionColumns + "WHERE JobCategoryCode = @jobCategoryCode ORDER BY PositionCode", new { jobCategoryCode = int.TryParse(query["jobCategoryCode"], out int category) ? category : (int?)null })
                    : connection.Query(PositionColumns + "ORDER BY PositionCode");
                return new JArray(rows.Cast<IDictionary<string, object>>().Select(p => JObject.FromObject(p))).ToString(Formatting());
            }
        }

        private static string Row(IDictionary<string, object> row) => row == null ? string.Empty : JObject.FromObject(row).ToString(Formatting());
    }
}
