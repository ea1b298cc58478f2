// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): every answer shaped as its caller's type
// reads it (Program.cs sends each answer of the routes through here): a null is not answered for a property of the
// caller's type that cannot hold one (a bool, a number, a date: WF_Track.IsOverloadBudget read into
// ApiTrackModel.IsOverloadBudget), at any depth; the property is left out, so the caller keeps its default. A row of a list
// whose type has EmployeeName and that names an employee (EmployeeCode, else EmployeeId) the branch database holds gets his
// name there, in the caller's language (English_Name, or Arabic_Name for an Arabic caller: EmployeeModel.Name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Models.Base;

namespace WebApi
{
    public partial class Store
    {
        /// <summary>The answer without the nulls its route's answer type cannot hold, its rows with their employee's name (unchanged where neither is).</summary>
        public static string Shaped(Route route, string answer, string connectionString = null, Languages language = Languages.English)
        {
            if (string.IsNullOrEmpty(answer) || answer[0] != '{' && answer[0] != '[')
                return answer;
            JToken json;
            using (var reader = new JsonTextReader(new StringReader(answer)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                json = JToken.ReadFrom(reader);
            var items = route.Shape == "page" && json is JObject ? json["Items"] : json;
            bool named = connectionString != null && (route.Shape == "list" || route.Shape == "page") && NameEmployees(items, route.AnswerElement, connectionString, language);
            return DropNulls(items, PropertyInfosOf(route.AnswerElement)) | named ? json.ToString(Formatting()) : answer;
        }

        /// <summary>Each row's EmployeeName, where the row type has one: the branch's name of the employee the row names; whether any was given.</summary>
        private static bool NameEmployees(JToken rows, string type, string connectionString, Languages language)
        {
            if (!(rows is JArray list) || !PropertiesOf(type).Contains("EmployeeName", StringComparer.OrdinalIgnoreCase))
                return false;
            Func<JObject, int?> code = row => int.TryParse((string)((Get(row, "EmployeeCode") ?? Get(row, "EmployeeId")) as JValue), out int number) ? number : (int?)null;
            var codes = list.OfType<JObject>().Select(code).Where(p => p.HasValue).Select(p => p.Value).Distinct().ToList();
            if (codes.Count == 0)
                return false;
            var names = new BLL.Personal.EmployeeRepository(connectionString, language).GetByIdz(codes).ToDictionary(p => p.EmployeeCode, p => p.Name);
            bool named = false;
            foreach (var row in list.OfType<JObject>())
                if (code(row) is int employee && names.TryGetValue(employee, out string name))
                {
                    row[PropertyName(row, "EmployeeName")] = name;
                    named = true;
                }
            return named;
        }

        /// <summary>Leaves out the nulls of the value properties that cannot be null, in the item (each item of a list) and its parts; whether any was.</summary>
        private static bool DropNulls(JToken token, PropertyInfo[] properties)
        {
            if (token is JArray list)
                return list.Select(p => DropNulls(p, properties)).ToList().Contains(true);
            bool dropped = false;
            foreach (var property in (token as JObject)?.Properties().ToList() ?? new List<JProperty>())
            {
                var type = properties.FirstOrDefault(p => string.Equals(p.Name, property.Name, StringComparison.OrdinalIgnoreCase))?.PropertyType;
                if (type == null)
                    continue;
                if (property.Value.Type == JTokenType.Null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                {
                    property.Remove();
                    dropped = true;
                }
                else if (property.Value is JContainer)
                    dropped |= DropNulls(property.Value, (type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericArguments().Length == 1 ? type.GetGenericArguments()[0] : type).GetProperties());
            }
            return dropped;
        }
    }
}
