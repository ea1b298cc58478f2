// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): the one rule by which a read selects stored
// items and shapes them as its caller's type, a command changes the item it names, and a check answers from the items.
// It knows no screen: only the route (its action's words, its answer type), the request (path key, query, search body)
// and what was stored.
// - The items read are those of the answer's element type: the family's own, else (a family asked for another type)
//   those of that type stored by another family of the client; where the action names a stored type that shares a word
//   with the answer's (GetQuestionTemplateForRecruitJob, GetPersonalInterviewStagesRecJob), those of the named type, but
//   only short of the answer's own (GetDifferentValueConditions reads conditions, not the different value). None of the
//   type stored: the items of the family the type names, of any API and whichever route stored them (the family whose
//   controller's words are all the type's, the one holding most of the type's words first: Workflow/ItemCard reads ERP/ItemCard's cards, a follow
//   request's salary advance grid the SalaryAdvanceRequest family, its visa grid FollowRequestVisa), the read's own also where the type carries its key
//   (a grid model); a type no family is named by answers nothing (GetTaskForceDirections). Of the read's own family, a noun
//   that adds words to the family's name keeps the items carrying them (a follow request's visa grid: those with
//   VisaSerial set, none while no visa is kept).
// - A quick search (IsQuickSearch, SrchQuickSearch) keeps the items whose names (properties ending in Name) hold its text.
// - An item answer asked by no key whose type holds lists gets each list from the stored items of its element type
//   (GetResidenceTypeAndRequestPrints, GetDataForExcelTemplate).
// - Each criterion (a path key, a query parameter, a search body's field without its Srch prefix; empty ones left out)
//   selects: by the items' property of that name; "Have<X>" by whether a stored <X> names the item; a code the items do
//   not carry (storeCode, itemCardCode) through the stored objects carrying it (under its name, else one ending in it:
//   TransactionStoreCode), by the item's id found within them (those of the items' own families, or of families keyed
//   otherwise: another family's MasterRequestCode names its own request); a code
//   the caller's type carries but the items read do not is the one they are answered for. A criterion that nothing
//   stored carries is left out. A path key of a list is the code its action names ("ByBudgetHeadCode", or the family
//   the action starts with: GetDifferentValueConditions -> DifferentValueCode).
// - The action's last noun, where the items have a property ending in it, and an "Is<Word>" property of a word of the
//   action, select the items where it is set (GetAllMeetingSecretaries, GetOnlineJobs).
// - A number read names a property of the item keyed (GetDefaultItemUnitByCard: DefaultItemUnitCode, else the line
//   flagged IsDefault's ItemUnitCode); a list of numbers, the item's From<Noun>..To<Noun> (GetBudgetHeadMonthsList).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public partial class Store
    {
        /// <summary>The route table, for the id properties of the families an action names.</summary>
        public static RouteTable Routes;

        private static readonly string[] Prepositions = { "By", "For", "Of", "To", "From", "With", "All", "Get", "Have", "Include", "List", "Read", "Search", "Rec" };

        private static string[] Words(string name) => Regex.Matches(name ?? string.Empty, "[A-Z]+(?![a-z])|[A-Z]?[a-z0-9]+").Cast<Match>().Select(m => m.Value).ToArray();

        private static string Singular(string word) => word.EndsWith("ies") ? word.Substring(0, word.Length - 3) + "y" : word.EndsWith("s") && word.Length > 3 ? word.Substring(0, word.Length - 1) : word;

        private static bool IsPrimitive(string type) => Regex.IsMatch(type ?? string.Empty, @"^(int|long|short|byte|decimal|double|float|string|bool|DateTime)\??$");

        /// <summary>The items a list or page read answers: its source items, selected by the request's criteria.</summary>
        private List<JObject> Selected(Route route, string[] ids, Family family, string scope, Dictionary<string, string> keys, NameValueCollection query, JToken body)
        {
            string sourceType = SourceType(route, family, scope);
            // none of the answer's type stored: the items of the family the answer's type names (a number or text: the family's own)
            bool primitive = IsPrimitive(route.AnswerElement);
            string source = sourceType == null && !primitive && !family.Items.Any(p => p.Type == route.AnswerElement) ? NamedFamily(route, ids, scope) : null;
            var items = sourceType != null ? family.Items.Any(p => p.Type == sourceType) ? family.Items.Where(p => p.Type == sourceType).Select(p => p.Data).ToList() : Others(scope, sourceType)
                : source != null ? Select(route, _families[scope + "|" + source], source) : primitive ? Select(route, family) : family.Items.Where(p => p.Type == route.AnswerElement).Select(p => p.Data).ToList();
            var sourceIds = sourceType != null && !family.Items.Any(p => p.Type == sourceType) ? IdsOfType(scope, sourceType)
                : source != null && source != route.Family ? Routes?.IdPropertiesOf(source) ?? new string[0] : ids;
            var answerProperties = PropertiesOf(route.AnswerElement);
            // a read of its own family whose noun adds words to the family's name (GetFollowRequestVisaSearch: Visa) lists the items carrying them (VisaSerial set)
            string added = source == route.Family ? AddedNoun(route) : string.Empty;
            var carrying = answerProperties.Where(n => added.Length > 0 && n.IndexOf(added, StringComparison.OrdinalIgnoreCase) >= 0 && !Regex.IsMatch(n, "(Code|Id|ID)$")).ToList();
            if (carrying.Count > 0)
                items = items.Where(p => carrying.Any(n => !IsEmpty(Get(p, n)))).ToList();
            var criteria = Criteria(route, ids, keys, query, body, items);
            var made = new Dictionary<string, string>();
            foreach (var criterion in criteria)
            {
                var name = criterion.Key;
                var value = criterion.Value;
                if (items.Any(p => Get(p, name) != null))
                    items = items.Where(p => Equal(Get(p, name), value)).ToList();
                else if (name.StartsWith("Have", StringComparison.OrdinalIgnoreCase) && bool.TryParse(value, out bool have))
                {
                    var named = Others(scope, name.Substring(4) + "Model");
                    items = items.Where(p => sourceIds.Any(n => !IsEmpty(Get(p, n)) && named.Any(o => Same(Get(o, n), Get(p, n).ToString()))) == have).ToList();
                }
                else if (sourceType != null && sourceType != route.AnswerElement && answerProperties.Contains(name, StringComparer.OrdinalIgnoreCase))
                    made[name] = value;
                else if (Regex.IsMatch(name, "(Code|Id|ID)$"))
                {
                    // the stored objects carrying the code (the family's own first), and the items whose id is within them
                    var carriers = Nodes(family.Items.Select(p => p.Data), name, value).ToList();
                    if (carriers.Count == 0)
                        carriers = Nodes(Referring(scope, items, sourceIds), name, value).ToList();
                    bool linked = Nodes(Referring(scope, items, sourceIds), name, null).Any(o => items.Any(p => sourceIds.Any(n => !IsEmpty(Get(p, n)) && Holds(o, n, Get(p, n).ToString()))));
                    if (linked)
                        items = items.Where(p => sourceIds.Any(n => !IsEmpty(Get(p, n)) && carriers.Any(o => Holds(o, n, Get(p, n).ToString())))).ToList();
                }
            }
            // a quick search: the items whose names hold its text
            var quick = body as JObject;
            if (Equal(Get(quick, "IsQuickSearch"), "true") && Get(quick, "SrchQuickSearch") is JValue text && !IsEmpty(text))
                items = items.Where(p => p.Properties().Any(n => n.Name.EndsWith("Name", StringComparison.OrdinalIgnoreCase) && n.Value.Type == JTokenType.String
                    && ((string)n.Value).IndexOf((string)text, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            // the action's words naming a property of the items: the items where it is set
            var own = Words(sourceType ?? route.AnswerElement).Concat(Words(route.Family.Split('/').Last())).ToList();
            var words = Words(Regex.Replace(route.Action, "Have[A-Z]\\w*", "")).Where(w => !Prepositions.Contains(w) && !own.Contains(w) && !own.Contains(Singular(w))).ToList();
            if (words.Contains("Not"))
                words.Clear();
            foreach (var word in words)
            {
                var flag = items.SelectMany(p => p.Properties()).Select(p => p.Name).FirstOrDefault(p => string.Equals(p, "Is" + word, StringComparison.OrdinalIgnoreCase)
                    || (word == words.Last() && word.Length > 4 && p.EndsWith(word, StringComparison.OrdinalIgnoreCase)));
                if (flag != null)
                    items = items.Where(p => !IsEmpty(Get(p, flag)) && !(Get(p, flag) is JArray list && list.Count == 0) && !Equal(Get(p, flag), "false")).ToList();
            }
            if (made.Count == 0)
                return items;
            return items.Select(p =>
            {
                var copy = (JObject)p.DeepClone();
                foreach (var pair in made)
                    copy[PropertyName(copy, pair.Key)] = int.TryParse(pair.Value, out int number) ? new JValue(number) : new JValue(pair.Value);
                return copy;
            }).ToList();
        }

        /// <summary>The request's criteria: path keys of a list, query parameters, a search body's fields (Srch prefix dropped); empty ones and the paging left out.</summary>
        private static List<KeyValuePair<string, string>> Criteria(Route route, string[] ids, Dictionary<string, string> keys, NameValueCollection query, JToken body, List<JObject> items)
        {
            var criteria = new List<KeyValuePair<string, string>>();
            foreach (var key in keys)
            {
                string name = key.Key;
                if (string.Equals(name, "key", StringComparison.OrdinalIgnoreCase))
                    name = KeyName(route, items);
                if (name != null)
                    criteria.Add(new KeyValuePair<string, string>(name, key.Value));
            }
            var have = Regex.Match(route.Action, "(Have[A-Z]\\w*?)(By[A-Z]\\w*)?$");
            if (have.Success)
                criteria.Add(new KeyValuePair<string, string>(have.Groups[1].Value, "true"));
            foreach (var name in query.AllKeys.Where(k => k != null))
                criteria.Add(new KeyValuePair<string, string>(Regex.Replace(name, "^(Srch|Search)", "", RegexOptions.IgnoreCase), query[name]));
            if (body is JObject search)
                // a search's 0 and false ask nothing (SrchMainType 0: every kind)
                foreach (var property in search.Properties().Where(p => p.Value is JValue && !Regex.IsMatch(p.Name, "^(IsQuickSearch|SrchQuickSearch|PagingRequest)$")
                    && !IsEmpty(p.Value) && !(p.Value.Type == JTokenType.Boolean && !(bool)p.Value)))
                    criteria.Add(new KeyValuePair<string, string>(Regex.Replace(property.Name, "^(Srch|Search)", ""),
                        property.Value.Type == JTokenType.Boolean ? ((bool)property.Value ? "true" : "false") : property.Value.ToString()));
            // empty values, and dates (a search's range, not a value), select nothing
            return criteria.Where(p => !string.IsNullOrEmpty(p.Value) && p.Value != "null" && !DateTime.TryParse(p.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
                || p.Value != null && Regex.IsMatch(p.Value, "^-?[0-9.]+$")).ToList();
        }

        /// <summary>The code a list's unnamed path key stands for: the one after "By" in its action, else the id of the family its action's noun starts with.</summary>
        private static string KeyName(Route route, List<JObject> items)
        {
            var by = Regex.Match(route.Action, "By([A-Z]\\w*)$");
            if (by.Success)
                return by.Groups[1].Value;
            var noun = Regex.Replace(route.Action, "^Get(All)?", "");
            var api = route.Family.Split('/')[0];
            return Routes?.Families.Where(f => f.StartsWith(api + "/") && f != route.Family && noun.StartsWith(f.Substring(api.Length + 1)))
                .OrderByDescending(f => f.Length).SelectMany(f => Routes.IdPropertiesOf(f).Take(1))
                .FirstOrDefault(n => items.Any(p => Get(p, n) != null));
        }

        /// <summary>The type whose items a read answers where it is not the family's own: the type its action names, else its answer type stored elsewhere; null: the family's own.</summary>
        private string SourceType(Route route, Family family, string scope)
        {
            string answer = route.AnswerElement;
            if (IsPrimitive(answer))
                return null;
            var stored = new HashSet<string>(_families.Where(p => p.Key.StartsWith(scope + "|")).SelectMany(p => p.Value.Items.Select(i => i.Type)).Where(t => t != null));
            var words = Words(Regex.Replace(route.Action, "^Get(All)?", "")).ToList();
            var answerWords = Words(answer).Where(w => w != "Model").ToList();
            for (int length = words.Count; length > 0; length--)
            {
                // the action's noun as written and in the singular; one the answer's name starts with is the answer's own type
                var noun = string.Concat(words.Take(length));
                var singular = string.Concat(words.Take(length - 1)) + Singular(words[length - 1]);
                if (answer.StartsWith(noun) || answer.StartsWith(singular))
                    break;
                var named = new[] { noun + "Model", singular + "Model" }.FirstOrDefault(stored.Contains);
                if (named != null && Words(named).Any(w => w != "Model" && answerWords.Contains(w)))
                    return named;
            }
            if (family.Items.Any(p => p.Type == answer) || !family.Items.Any() || !stored.Contains(answer))
                return null;
            return answer;
        }

        /// <summary>The family a read's answer type names (every word of its controller's name is one of the type's, or its name is within the
        /// type's): the one naming most of the type's words, then one holding items, then the read's own; the read's own family also where the type carries
        /// its key (its first id property, else Id). Null: none.</summary>
        private string NamedFamily(Route route, string[] ids, string scope)
        {
            string answer = route.AnswerElement;
            var answerWords = Words(answer).Select(w => Singular(w).ToLowerInvariant()).ToList();
            bool keyed = PropertiesOf(answer).Contains(ids.FirstOrDefault() ?? "Id", StringComparer.OrdinalIgnoreCase);
            return _families.Where(p => p.Key.StartsWith(scope + "|")).Select(p => new { Name = p.Key.Substring(scope.Length + 1), Controller = p.Key.Split('/').Last(), p.Value.Items.Count })
                .Where(f => f.Name == route.Family && keyed || Words(f.Controller).All(w => answerWords.Contains(Singular(w).ToLowerInvariant()))
                    || answer.IndexOf(f.Controller, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(f => Words(f.Controller).Count(w => answerWords.Contains(Singular(w).ToLowerInvariant()))).ThenByDescending(f => f.Count > 0).ThenByDescending(f => f.Name == route.Family)
                .Select(f => f.Name).FirstOrDefault();
        }

        /// <summary>The words the answer's noun (the start of the action its type's name starts with) adds to its family's name: FollowRequestVisa of FollowRequest, Visa.</summary>
        private static string AddedNoun(Route route)
        {
            var words = Words(Regex.Replace(route.Action, "^Get(All)?", ""));
            var family = Words(route.Family.Split('/').Last()).Select(Singular).ToList();
            for (int length = words.Length; length > 0; length--)
                if (route.AnswerElement.StartsWith(string.Concat(words.Take(length))) || route.AnswerElement.StartsWith(string.Concat(words.Take(length - 1)) + Singular(words[length - 1])))
                    return string.Concat(words.Take(length).Where(w => !family.Contains(Singular(w))));
            return string.Empty;
        }

        private List<JObject> Others(string scope, string type) =>
            _families.Where(p => p.Key.StartsWith(scope + "|")).SelectMany(p => p.Value.Items).Where(p => p.Type == type).Select(p => p.Data).ToList();

        /// <summary>The stored items that may name the items read by their ids: those of the items' own families and of families keyed otherwise
        /// (another family's MasterRequestCode, as on its signature rows, names its own request, not one of the items read).</summary>
        private IEnumerable<JObject> Referring(string scope, List<JObject> items, string[] ids) =>
            _families.Where(p => p.Key.StartsWith(scope + "|") && (p.Value.Items.Any(i => items.Contains(i.Data))
                || !(Routes?.IdPropertiesOf(p.Key.Substring(scope.Length + 1)) ?? new string[0]).Intersect(ids, StringComparer.OrdinalIgnoreCase).Any()))
                .SelectMany(p => p.Value.Items).Select(p => p.Data);

        /// <summary>The id properties of the family that stores items of the type.</summary>
        private string[] IdsOfType(string scope, string type)
        {
            var name = _families.Where(p => p.Key.StartsWith(scope + "|") && p.Value.Items.Any(i => i.Type == type)).Select(p => p.Key.Substring(scope.Length + 1)).FirstOrDefault();
            return name == null || Routes == null ? new string[0] : Routes.IdPropertiesOf(name);
        }

        /// <summary>The objects within the items (themselves or nested) carrying the property, with the value given (null: any value).</summary>
        private static IEnumerable<JObject> Nodes(IEnumerable<JObject> items, string name, string value)
        {
            var nodes = items.SelectMany(p => p.DescendantsAndSelf().OfType<JObject>()).ToList();
            // the code under its own name, else under a qualified one (TransactionStoreCode for StoreCode)
            Func<JObject, JToken> carried = o => Get(o, name);
            if (!nodes.Any(o => carried(o) != null))
                carried = o => o.Properties().FirstOrDefault(p => p.Name.EndsWith(name, StringComparison.OrdinalIgnoreCase))?.Value;
            return nodes.Where(o => carried(o) is JToken v && !IsEmpty(v) && (value == null || Equal(v, value)));
        }

        /// <summary>Whether the object (or one within it) has the property with the value.</summary>
        private static bool Holds(JObject item, string name, string value) =>
            item.DescendantsAndSelf().OfType<JObject>().Any(o => Same(Get(o, name), value));

        /// <summary>A stored value equal to a criterion's; an empty one is equal to false and 0.</summary>
        private static bool Equal(JToken stored, string value)
        {
            if (IsEmpty(stored) || stored.Type == JTokenType.Boolean && !(bool)stored)
                return Regex.IsMatch(value, "^(false|0|)$", RegexOptions.IgnoreCase);
            if (stored.Type == JTokenType.Boolean || Regex.IsMatch(value, "^(true|false)$", RegexOptions.IgnoreCase))
                return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ? stored.Type == JTokenType.Boolean || Same(stored, "1") : value == "1";
            return Same(stored, value);
        }

        private static readonly Dictionary<string, PropertyInfo[]> TypeProperties = new Dictionary<string, PropertyInfo[]>();

        /// <summary>Whether the posted value is one the caller's type sends when nothing was set: null, "", [], or 0 / false of a property that cannot be null.</summary>
        private static bool Unset(string type, string name, JToken value)
        {
            if (value == null || value.Type == JTokenType.Null || value is JArray list && list.Count == 0 || value.Type == JTokenType.String && (string)value == string.Empty)
                return true;
            if (!IsEmpty(value) && !(value.Type == JTokenType.Boolean && !(bool)value))
                return false;
            var property = PropertyInfosOf(type).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            return property == null || property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null;
        }

        /// <summary>The property names of the model type of that name (the site's models), empty where none is known.</summary>
        private static string[] PropertiesOf(string type) => PropertyInfosOf(type).Select(p => p.Name).ToArray();

        /// <summary>The properties of the model type of that name (the site's models, read once), empty where none is known.</summary>
        private static PropertyInfo[] PropertyInfosOf(string type)
        {
            lock (TypeProperties)
            {
                if (TypeProperties.Count == 0)
                {
                    foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                    {
                        Type[] types;
                        try { types = Assembly.LoadFrom(file).GetTypes(); }
                        catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                        catch (Exception) { continue; }
                        foreach (var t in types.Where(t => t.Namespace != null && t.Namespace.StartsWith("Models")))
                            if (!TypeProperties.ContainsKey(t.Name))
                                TypeProperties[t.Name] = t.GetProperties();
                    }
                    TypeProperties[string.Empty] = new PropertyInfo[0];
                }
                return TypeProperties.TryGetValue(type ?? string.Empty, out var properties) ? properties : new PropertyInfo[0];
            }
        }

        /// <summary>The list properties of the model type of that name, with their element types' names (ResidenceTypesNavigation: ResidenceTypeModel).</summary>
        private static Dictionary<string, string> Lists(string type)
        {
            return PropertyInfosOf(type).Where(p => p.PropertyType.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(p.PropertyType)
                && p.PropertyType.GetGenericArguments().Length == 1).ToDictionary(p => p.Name, p => p.PropertyType.GetGenericArguments()[0].Name);
        }

        /// <summary>A number a read names on the item it selects: its property named by the action's noun (Code/Id), else that of the line flagged by the noun's first word.</summary>
        private static string NamedNumber(Route route, List<JObject> items)
        {
            var noun = Regex.Replace(Regex.Replace(route.Action, "^Get", ""), "By[A-Z]\\w*$", "");
            var item = items.FirstOrDefault();
            if (item == null || noun.Length == 0)
                return null;
            foreach (var name in new[] { noun + "Code", noun + "Id", noun })
                if (Get(item, name) is JValue value && !IsEmpty(value))
                    return value.ToString(Formatting());
            var words = Words(noun);
            var line = item.Descendants().OfType<JObject>().FirstOrDefault(o => (bool?)(Get(o, "Is" + words[0]) as JValue) == true);
            var rest = string.Concat(words.Skip(1));
            return (line == null ? null : (Get(line, rest + "Code") ?? Get(line, rest + "Id")) as JValue)?.ToString(Formatting());
        }

        /// <summary>A list of numbers a read names on the item keyed: the numbers From(noun) to To(noun), else its properties of the noun.</summary>
        private static string NamedNumbers(Route route, JObject item)
        {
            var noun = Singular(Words(Regex.Replace(route.Action, "^Get", "")).Where(w => w != "List").LastOrDefault() ?? string.Empty);
            if (item == null || noun.Length == 0)
                return "[]";
            int? from = (int?)(Get(item, "From" + noun) as JValue), to = (int?)(Get(item, "To" + noun) as JValue);
            if (from != null && to != null)
            {
                // a From..To past the year's end (a month 7 to 6) goes on from 1
                var numbers = from <= to ? Enumerable.Range(from.Value, to.Value - from.Value + 1) : Enumerable.Range(from.Value, Math.Max(0, 13 - from.Value)).Concat(Enumerable.Range(1, to.Value));
                return new JArray(numbers).ToString(Formatting());
            }
            return new JArray(item.Properties().Where(p => p.Name.IndexOf(noun, StringComparison.OrdinalIgnoreCase) >= 0 && p.Value.Type == JTokenType.Integer).Select(p => p.Value.DeepClone())).ToString(Formatting());
        }
    }
}
