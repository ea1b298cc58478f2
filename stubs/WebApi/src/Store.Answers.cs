// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): every answer shaped as its caller's type
// reads it (Program.cs sends each answer of the routes through here): a null is not answered for a property of the
// caller's type that cannot hold one (a bool, a number, a date: WF_Track.IsOverloadBudget read into
// ApiTrackModel.IsOverloadBudget), at any depth; the property is left out, so the caller keeps its default.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public partial class Store
    {
        /// <summary>The answer without the nulls its route's answer type cannot hold (unchanged where it holds none).</summary>
        public static string Shaped(Route route, string answer)
        {
            if (string.IsNullOrEmpty(answer) || answer[0] != '{' && answer[0] != '[')
                return answer;
            JToken json;
            using (var reader = new JsonTextReader(new StringReader(answer)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                json = JToken.ReadFrom(reader);
            var items = route.Shape == "page" && json is JObject ? json["Items"] : json;
            return DropNulls(items, PropertyInfosOf(route.AnswerElement)) ? json.ToString(Formatting()) : answer;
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
