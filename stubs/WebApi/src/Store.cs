// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): what the screens sent, kept in memory per
// client and branch and per family (one API + one controller), and the answers read from it (a list posted of another type
// than the family's own, naming one of its items, is that parent's whole list, and its read answers it). It holds none of the
// backend's rules but the approval chain of the API request screens (Store.ApprovalChain.cs): no balance or calculation happens here.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    /// <summary>A command or delete on a key nothing holds (answered 404 with the reason).</summary>
    public class NotFound : ChainRefusal
    {
        public NotFound(string message) : base(message)
        {
        }
    }

    public partial class Store
    {
        private class Item
        {
            public JObject Data;
            public string Type;
        }

        private class Family
        {
            public readonly List<Item> Items = new List<Item>();
            public long LastId;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Family> _families = new Dictionary<string, Family>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The answer to a request of the route, as JSON text (empty: no value, which the caller reads as null, 0 or false).</summary>
        public string Answer(Route route, string[] ids, string scope, string actionBy, Dictionary<string, string> keys, NameValueCollection query, JToken body,
            string connectionString = null, Models.Base.Languages language = Models.Base.Languages.English)
        {
            lock (_lock)
            {
                if (!_families.TryGetValue(scope + "|" + route.Family, out var family))
                    _families[scope + "|" + route.Family] = family = new Family();
                // the approval chain of the API request screens (Store.ApprovalChain.cs), where it answers the route
                var chained = connectionString == null ? null : AnswerChain(route, ids, scope, actionBy, keys, query, body, connectionString, language);
                if (chained != null)
                    return chained;
                if (AnswerWork(route, ids, scope, keys, query, body, connectionString, language) is string worked)
                    return worked;
                if (AnswerSetup(route, ids, scope, actionBy, keys, query, body, connectionString, language) is string setUp)
                    return setUp;
                if (AnswerLookup(route, scope, keys, query, body, connectionString, language) is string looked)
                    return looked;
                string key = keys.Values.FirstOrDefault();
                switch (route.Kind)
                {
                    case "write":
                        return Write(route, ids, family, key, body, actionBy);
                    case "remove":
                        return Remove(route, ids, family, key ?? QueryKey(ids, query));
                    case "read":
                        return Read(route, ids, family, keys, query, body, scope);
                    case "action":
                        // an add without a body stores what its query names
                        if (route.Shape == "bool" && route.Action.StartsWith("Add") && query.Count > 0)
                            family.Items.Add(new Item { Data = new JObject(query.AllKeys.Where(k => k != null).Select(k => new JProperty(k, query[k]))) { ["Id"] = ++family.LastId }, Type = route.Action });
                        return route.Shape == "bool" ? "true" : Read(route, ids, family, keys, query, body, scope);
                    default:
                        // a check answering a message answers from the stored items; the others (yes or no) are the backend's rules: nothing is found
                        return route.Shape == "string" ? Check(ids, family.Items.Select(p => p.Data), query, body) : string.Empty;
                }
            }
        }

        private string Write(Route route, string[] ids, Family family, string key, JToken body, string actionBy)
        {
            var stored = new List<JObject>();
            var objects = body is JArray array ? array.OfType<JObject>() : body is JObject one ? new[] { one } : Enumerable.Empty<JObject>();
            // a body with none of the properties of the family's type (what its own address takes) holds no item of it (ItemCard/ImportFromFile's file): nothing is stored
            var typed = PropertiesOf(OwnType(route.Family));
            objects = objects.Where(p => typed.Length == 0 || p.Properties().Any(n => typed.Contains(n.Name, StringComparer.OrdinalIgnoreCase))).ToList();
            // a list naming one parent (ParentIds) is its whole list: it takes the place of the parent's items of its type, each posted item kept
            var parent = body is JArray list ? ParentOf(route, ids, list) : null;
            if (parent != null)
                family.Items.RemoveAll(p => p.Type == route.BodyElement && parent.All(n => Same(Get(p.Data, n), Get((JObject)body.First, n).ToString())));
            // a list answered by one item of its type (the contracts shown, those ticked) is the family's whole list of that type
            else if (body is JArray && route.Shape == "item" && route.AnswerElement == route.BodyElement && route.Action.Length == 0)
                family.Items.RemoveAll(p => p.Type == route.BodyElement);
            foreach (var posted in objects)
            {
                var data = posted;
                var existing = parent != null ? null : key != null ? Find(family, ids, null, key) : FindByOwnId(family, ids, data);
                // a command (a named action other than an add, edit or save) changes only the fields it carries on the item it names;
                // a copy stores a copy of it, an add of something else to it stores what was posted; a state or copy command on a key nothing holds is not found
                bool command = route.Shape == "bool" || route.Action.Length > 0 && !Regex.IsMatch(route.Action, "^(Add|Edit|Save|Update|Insert)");
                if (existing == null && command && (key ?? OwnId(ids, data)) is string named && (route.Action.StartsWith("Copy") || States.Any(p => p.Any(route.Action.StartsWith))))
                    throw new NotFound("No " + route.Family.Split('/').Last() + " " + named);
                if (existing != null && route.Action.StartsWith("Copy"))
                    (existing, data) = (null, Merge((JObject)existing.Data.DeepClone(), data, ids, true, true, route.BodyElement));
                else if (existing != null && route.Action.StartsWith("Add") && route.Shape == "bool")
                {
                    family.Items.Add(new Item { Data = (JObject)data.DeepClone(), Type = route.Action.Substring(3) });
                    stored.Add(existing.Data);
                    continue;
                }
                if (existing != null)
                {
                    Merge(existing.Data, data, ids, command, false, route.BodyElement);
                    if (command)
                        SetStatus(route, existing.Data, data);
                    stored.Add(existing.Data);
                    continue;
                }
                long id = ++family.LastId;
                // only the item's key is numbered (of the family's id properties, the one named after its type, else the first it carries)
                var own = KeyOf(route.BodyElement, ids, data);
                if (route.Action.StartsWith("Copy"))
                    foreach (var name in new[] { "Id", own }.Where(n => n != null && Get(data, n) != null))
                        data[PropertyName(data, name)] = id;
                if (IsEmpty(data["Id"]) && ids.All(n => IsEmpty(Get(data, n))))
                    data["Id"] = id;
                if (own != null && IsEmpty(Get(data, own)))
                    data[PropertyName(data, own)] = id;
                // the user the request was sent for (its actionBy header) creates the item, where the item names its creator
                if (data.Property("CreatedBy") != null && IsEmpty(data["CreatedBy"]) && int.TryParse(actionBy, out int user))
                    data["CreatedBy"] = user;
                family.Items.Add(new Item { Data = data, Type = route.BodyElement });
                stored.Add(data);
            }
            var first = stored.FirstOrDefault();
            switch (route.Shape)
            {
                case "bool":
                    return "true";
                case "number":
                    return first == null ? string.Empty : IdOf(first, ids).ToString(Formatting());
                case "string":
                    return first == null ? string.Empty : new JValue(IdOf(first, ids).ToString()).ToString(Formatting());
                case "list":
                    return route.AnswerElement == route.BodyElement ? new JArray(stored).ToString(Formatting()) : "[]";
                case "page":
                    return Page(Select(route, family), body);
                default:
                    return stored.LastOrDefault()?.ToString(Formatting()) ?? string.Empty;
            }
        }

        private string Remove(Route route, string[] ids, Family family, string key)
        {
            var removed = key == null ? new List<Item>() : family.Items.Where(p => Matches(p.Data, ids, null, key)).ToList();
            if (key != null && removed.Count == 0)
                throw new NotFound("No " + route.Family.Split('/').Last() + " " + key);
            family.Items.RemoveAll(removed.Contains);
            if (route.Shape == "bool")
                return removed.Count > 0 ? "true" : "false";
            return removed.FirstOrDefault()?.Data.ToString(Formatting()) ?? string.Empty;
        }

        private string Read(Route route, string[] ids, Family family, Dictionary<string, string> keys, NameValueCollection query, JToken body, string scope = null)
        {
            var items = Select(route, family);
            switch (route.Shape)
            {
                case "list" when IsPrimitive(route.AnswerElement) && keys.Count > 0:
                    return NamedNumbers(route, items.FirstOrDefault(p => Matches(p, ids, null, keys.Values.First())));
                case "list" when Unsaved(route, ids, family, scope, query):
                    return "[]";
                case "list":
                    return new JArray(Selected(route, ids, family, scope, keys, query, body).Select(p => p.DeepClone())).ToString(Formatting());
                case "page":
                    return Page(Selected(route, ids, family, scope, keys, query, body), body);
                case "number":
                case "string":
                    // the next serial of the family is the id its next item will get; a count, its items; else what the action names on the item selected
                    string value = Regex.IsMatch(route.Action, "Serial|Next") ? (family.LastId + 1).ToString(CultureInfo.InvariantCulture)
                        : Regex.IsMatch(route.Action, "Count") ? Selected(route, ids, family, scope, keys, query, body).Count.ToString(CultureInfo.InvariantCulture)
                        : keys.Count + query.Count > 0 ? NamedNumber(route, Selected(route, ids, family, scope, keys, query, body)) : null;
                    return value == null ? string.Empty : route.Shape == "number" ? value : new JValue(value).ToString(Formatting());
                case "bool":
                    return string.Empty;
                default:
                    JObject found = null;
                    // nothing kept by the read's own family: the item of the family its type names, as its list reads them (Workflow/ItemCard/{key}: an Inventory card)
                    if (family.Items.Count == 0 && NamedFamily(route, ids, scope) is string named)
                        items = Select(route, _families[scope + "|" + named], named);
                    var asked = IdsAsked(route, ids, query, items);
                    if (keys.Count > 0)
                        found = items.FirstOrDefault(p => Matches(p, ids, keys.Keys.First(), keys.Values.First()));
                    else if (asked.Count > 0)
                        found = items.FirstOrDefault(p => asked.All(a => Matches(p, ids, a.Key, a.Value)));
                    else if (query.Count == 0 && family.Items.Any(p => p.Type == route.AnswerElement))
                        found = family.Items.Last(p => p.Type == route.AnswerElement).Data;
                    // an answer that holds the family's item: the item found, or a new empty one to fill in
                    if (route.Holder.Length > 0)
                        return new JObject { [route.Holder] = found?.DeepClone() ?? new JObject() }.ToString(Formatting());
                    // an answer asked by no key whose type holds lists: each list from the stored items of its element type
                    if (found == null && keys.Count == 0 && asked.Count == 0 && Lists(route.AnswerElement) is var lists && lists.Count > 0)
                        return new JObject(lists.Select(p => new JProperty(p.Key, new JArray(Others(scope, p.Value).Select(o => o.DeepClone()))))).ToString(Formatting());
                    return found?.ToString(Formatting()) ?? string.Empty;
            }
        }

        /// <summary>The posted fields over the item's (ids kept, unless a copy; fields a command does not carry kept).</summary>
        private static JObject Merge(JObject item, JObject data, string[] ids, bool command, bool copy, string type = null)
        {
            foreach (var property in data.Properties().ToList())
                if (!(IsId(property.Name, ids) && !copy && IsEmpty(property.Value) || command && Unset(type, property.Name, property.Value)))
                    item[PropertyName(item, property.Name)] = property.Value.DeepClone();
            return item;
        }

        private static readonly string[][] States = { new[] { "Close", "Open" }, new[] { "Cancel", "UnCancel" }, new[] { "Activate", "Deactivate" }, new[] { "Lock", "Unlock" },
            new[] { "Publish", "Unpublish" }, new[] { "Calculate", "CancelCalculation" }, new[] { "Approve", "Disapprove" } };

        /// <summary>A state command's flag on the item (Is + participle of its verb) where the posted item does not carry it: set by the verb,
        /// cleared by its opposite, turned over by an action naming both (OpenCloseBudget, CancelUnCancelBudget).</summary>
        private static void SetStatus(Route route, JObject item, JObject data)
        {
            foreach (var pair in States)
            {
                bool set = route.Action.StartsWith(pair[0]) || route.Action.StartsWith(pair[1] + pair[0]), clear = route.Action.StartsWith(pair[1]) && !route.Action.StartsWith(pair[1] + pair[0]);
                bool both = route.Action.StartsWith(pair[0] + pair[1]) || route.Action.StartsWith(pair[1] + pair[0]);
                if (!set && !clear)
                    continue;
                string flag = "Is" + pair[0] + (pair[0].EndsWith("e") ? "d" : "ed");
                if (Get(data, flag) != null)
                    return;
                item[PropertyName(item, flag)] = both ? !((bool?)(Get(item, flag) as JValue) ?? false) : set;
                return;
            }
        }

        /// <summary>A check: the stored item other than the one its own id names that has every value asked (false and 0 are not asked), if any, refused with its name.</summary>
        internal static string Check(string[] ids, IEnumerable<JObject> items, NameValueCollection query, JToken body)
        {
            var asked = query.AllKeys.Where(k => k != null).Select(k => new KeyValuePair<string, string>(k, query[k]))
                .Concat((body as JObject)?.Properties().Where(p => p.Value is JValue).Select(p => new KeyValuePair<string, string>(p.Name, p.Value.ToString())) ?? Enumerable.Empty<KeyValuePair<string, string>>())
                .Where(p => !Regex.IsMatch(p.Value ?? string.Empty, "^(false|0|null|)$", RegexOptions.IgnoreCase)).ToList();
            // a check with yes-or-no questions asks those answered yes; none: it asks nothing
            if (query.AllKeys.Any(k => k != null && Regex.IsMatch(query[k] ?? string.Empty, "^(true|false)$", RegexOptions.IgnoreCase))
                && !asked.Any(p => string.Equals(p.Value, "true", StringComparison.OrdinalIgnoreCase)))
                return string.Empty;
            var own = asked.Where(p => ids.Take(1).Contains(p.Key, StringComparer.OrdinalIgnoreCase)).Select(p => p.Value).FirstOrDefault();
            var criteria = asked.Where(p => !ids.Take(1).Contains(p.Key, StringComparer.OrdinalIgnoreCase) && items.Any(i => Get(i, p.Key) != null)).ToList();
            if (criteria.Count == 0)
                return string.Empty;
            var found = items.FirstOrDefault(i => (own == null || !ids.Take(1).Any(n => Same(Get(i, n), own))) && criteria.All(p => Equal(Get(i, p.Key), p.Value)));
            if (found == null)
                return string.Empty;
            throw new ChainRefusal("Already stored: " + string.Join(", ", ids.Take(1).Select(n => n + " " + Get(found, n)).Concat(criteria.Select(p => p.Key + " " + p.Value))));
        }

        /// <summary>The family's items of the read's own type where it holds several types, else all of them but the parents' lists (ParentIds)
        /// of the family (named: another than the read's own).</summary>
        private static List<JObject> Select(Route route, Family family, string named = null)
        {
            var own = family.Items.Where(p => p.Type == route.AnswerElement).ToList();
            if (own.Count == 0)
            {
                named = named ?? route.Family;
                var ids = Routes?.IdPropertiesOf(named) ?? new string[0];
                var lists = family.Items.Select(p => p.Type).Distinct().Where(t => ParentIds(named, t, ids).Length > 0).ToList();
                own = family.Items.Where(p => !lists.Contains(p.Type)).ToList();
            }
            return own.Select(p => p.Data).ToList();
        }

        /// <summary>The type of the family's own items: what its own address takes (null: none).</summary>
        private static string OwnType(string family) => Routes?.Match("POST", family.Split('/'), out _) is Route add && add.Family == family ? add.BodyElement : null;

        /// <summary>The family's ids an item of the type names its parent by, where the type is another than the family's own and has a code of its
        /// own beside them (a job's online column: RecruitJobCode; a job applicant's stage: RecruitJobCode and ForeignerUserCode); else none.</summary>
        private static string[] ParentIds(string family, string type, string[] ids)
        {
            var own = OwnType(family);
            var properties = PropertiesOf(type);
            var parent = ids.Where(n => properties.Contains(n, StringComparer.OrdinalIgnoreCase)).ToArray();
            return own == null || own == type || !properties.Any(p => Regex.IsMatch(p, "(Code|Id|ID)$") && !parent.Contains(p, StringComparer.OrdinalIgnoreCase)) ? new string[0] : parent;
        }

        /// <summary>The parent ids of a posted list whose items all name the same parent, else null.</summary>
        private static string[] ParentOf(Route route, string[] ids, JArray list)
        {
            var parent = ParentIds(route.Family, route.BodyElement, ids);
            var items = list.OfType<JObject>().ToList();
            return parent.Length > 0 && items.Count == list.Count && items.Count > 0
                && items.All(p => parent.All(n => !IsEmpty(Get(p, n)) && Same(Get(p, n), Get(items[0], n).ToString()))) ? parent : null;
        }

        /// <summary>A parent's list read (its type's ParentIds all asked) where none of its type is stored: nothing, not the parent itself.</summary>
        private bool Unsaved(Route route, string[] ids, Family family, string scope, NameValueCollection query)
        {
            var parent = ParentIds(route.Family, route.AnswerElement, ids);
            return parent.Length > 0 && parent.All(n => query.AllKeys.Any(k => string.Equals(k, n, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(query[k])))
                && !family.Items.Any(p => p.Type == route.AnswerElement) && SourceType(route, family, scope) == null;
        }

        /// <summary>Items and Count, the page asked for by the body's PagingRequest (Page from 1, PageSize; none: all).</summary>
        private static string Page(List<JObject> items, JToken body)
        {
            var paging = (body as JObject)?.Properties().FirstOrDefault(p => string.Equals(p.Name, "PagingRequest", StringComparison.OrdinalIgnoreCase))?.Value as JObject;
            int page = (int?)Get(paging, "Page") ?? 1, size = (int?)Get(paging, "PageSize") ?? 0;
            var shown = size > 0 ? items.Skip((Math.Max(page, 1) - 1) * size).Take(size) : items;
            return new JObject { ["Items"] = new JArray(shown.Select(p => p.DeepClone())), ["Count"] = items.Count }.ToString(Formatting());
        }

        private static Item Find(Family family, string[] ids, string name, string key) => family.Items.FirstOrDefault(p => Matches(p.Data, ids, name, key));

        /// <summary>The stored item a body without a key in its address stands for: the one with its id (Id or the family's first id property).</summary>
        private static Item FindByOwnId(Family family, string[] ids, JObject data)
        {
            foreach (var name in new[] { "Id" }.Concat(ids.Take(1)))
            {
                var value = Get(data, name);
                if (!IsEmpty(value))
                    return family.Items.FirstOrDefault(p => Same(Get(p.Data, name), value.ToString()));
            }
            return null;
        }

        /// <summary>The id a body without a key in its address names (Id or the family's first id property), if any.</summary>
        private static string OwnId(string[] ids, JObject data) =>
            new[] { "Id" }.Concat(ids.Take(1)).Select(n => Get(data, n)).Where(v => !IsEmpty(v)).Select(v => v.ToString()).FirstOrDefault();

        /// <summary>The item's key among the family's id properties: the one named after its type (ApiCasualRequestModel: CasualRequestCode; ApiCombinedVacationsRequestModel: VacationRequestId) among those it carries, else the first it carries.</summary>
        private static string KeyOf(string type, string[] ids, JObject data)
        {
            var noun = string.Concat(Words(Regex.Replace(type ?? string.Empty, "Model$", "")).Select(Singular));
            var carried = ids.Where(n => Get(data, n) != null).ToList();
            return carried.Where(n => noun.EndsWith(string.Concat(Words(Regex.Replace(n, "(Code|Id|ID)$", "")).Select(Singular)), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(n => n.Length).FirstOrDefault()
                ?? carried.FirstOrDefault() ?? ids.FirstOrDefault();
        }

        /// <summary>Whether the item is the one a key names: by Id, by the family's id properties, or by the property the key is named after.</summary>
        private static bool Matches(JObject item, string[] ids, string name, string key)
        {
            if (name != null && !IsId(name, ids) && item.Properties().Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
                return Same(Get(item, name), key);
            return new[] { "Id" }.Concat(ids).Any(p => Same(Get(item, p), key));
        }

        /// <summary>The query's values naming the family's ids, by name or by the id's last words (requestCode: CasualRequestCode); where one names the
        /// items' key (KeyOf), that one alone (locationCode then asks nothing).</summary>
        private static List<KeyValuePair<string, string>> IdsAsked(Route route, string[] ids, NameValueCollection query, List<JObject> items)
        {
            var asked = query.AllKeys.Where(k => k != null).Select(k => new KeyValuePair<string, string>(IsId(k, ids) ? k
                : ids.FirstOrDefault(n => n.EndsWith(k, StringComparison.OrdinalIgnoreCase)), query[k])).Where(p => p.Key != null).ToList();
            var key = asked.Where(p => string.Equals(p.Key, KeyOf(OwnType(route.Family), ids, items.FirstOrDefault()), StringComparison.OrdinalIgnoreCase)).ToList();
            return key.Count > 0 ? key : asked;
        }

        private static string QueryKey(string[] ids, NameValueCollection query)
        {
            var name = query.AllKeys.FirstOrDefault(k => k != null && IsId(k, ids)) ?? query.AllKeys.FirstOrDefault(k => k != null);
            return name == null ? null : query[name];
        }

        private static bool IsId(string name, string[] ids) =>
            string.Equals(name, "Id", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "key", StringComparison.OrdinalIgnoreCase)
            || ids.Any(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));

        private static JToken IdOf(JObject item, string[] ids) => ids.Select(p => Get(item, p)).FirstOrDefault(p => !IsEmpty(p)) ?? Get(item, "Id");

        private static JToken Get(JObject item, string name) =>
            item?.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))?.Value;

        private static string PropertyName(JObject item, string name) =>
            item.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))?.Name ?? name;

        private static bool IsEmpty(JToken value) =>
            value == null || value.Type == JTokenType.Null || value.Type == JTokenType.Undefined
            || (value.Type == JTokenType.String && string.IsNullOrEmpty((string)value))
            || ((value.Type == JTokenType.Integer || value.Type == JTokenType.Float) && (decimal)value == 0);

        private static bool Same(JToken value, string key)
        {
            if (IsEmpty(value) || key == null)
                return false;
            var text = value.Type == JTokenType.String ? (string)value : value.ToString(Newtonsoft.Json.Formatting.None);
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var a) && decimal.TryParse(key, NumberStyles.Float, CultureInfo.InvariantCulture, out var b))
                return a == b;
            return string.Equals(text, key, StringComparison.OrdinalIgnoreCase);
        }

        private static Newtonsoft.Json.Formatting Formatting() => Newtonsoft.Json.Formatting.None;
    }
}
