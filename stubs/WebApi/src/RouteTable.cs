// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): the table of the routes the site calls,
// read from routes.tsv (written by make_routes.py from the site's IIntegrationManager calls), and the match of a request
// against it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WebApi
{
    /// <summary>One row of routes.tsv: how a route of a family (API + controller) is answered.</summary>
    public class Route
    {
        public string Method;
        public string[] Segments;
        public string Family;
        /// <summary>read, write, remove, check (a question the backend's rules answer) or action (a command without a body).</summary>
        public string Kind;
        /// <summary>list, page, item, bool, number, string (the first, where callers differ).</summary>
        public string Shape;
        public string AnswerType;
        public string BodyType;
        public string[] IdProperties;
        /// <summary>The property of an item answer that holds the family's item (a screen's "prepare" or details answer), else empty.</summary>
        public string Holder;

        /// <summary>The element type of a list or page answer, else the answer type.</summary>
        public string AnswerElement => Element(AnswerType);

        public string BodyElement => Element(BodyType);

        /// <summary>The last literal segment after the API and the controller: the action's name.</summary>
        public string Action => Segments.Skip(2).LastOrDefault(s => !s.StartsWith("{")) ?? string.Empty;

        public static string Element(string type)
        {
            type = (type ?? string.Empty).Split('|')[0];
            var open = type.IndexOf('<');
            return open > 0 && type.EndsWith(">") ? type.Substring(open + 1, type.Length - open - 2) : type;
        }
    }

    public class RouteTable
    {
        private readonly Dictionary<string, List<Route>> _byMethod = new Dictionary<string, List<Route>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string[]> _familyIds = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        public int Count { get; private set; }

        public static RouteTable Load(string path)
        {
            var table = new RouteTable();
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.StartsWith("#") || string.IsNullOrWhiteSpace(line))
                    continue;
                var f = line.Split('\t');
                var route = new Route
                {
                    Method = f[0],
                    Segments = f[1].Trim('/').Split('/'),
                    Family = f[2],
                    Kind = f[3],
                    Shape = f[4].Split('|')[0],
                    AnswerType = f[5],
                    BodyType = f[6],
                    IdProperties = f[7].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries),
                    Holder = f[8]
                };
                if (!table._byMethod.TryGetValue(route.Method, out var list))
                    table._byMethod[route.Method] = list = new List<Route>();
                list.Add(route);
                table._familyIds[route.Family] = route.IdProperties;
                table.Count++;
            }
            return table;
        }

        /// <summary>The families of the table (API + controller).</summary>
        public IEnumerable<string> Families => _familyIds.Keys;

        /// <summary>The id properties the callers read on the family's items (RequestId, ...Code).</summary>
        public string[] IdPropertiesOf(string family) => _familyIds.TryGetValue(family, out var ids) ? ids : new string[0];

        /// <summary>The route of the request, and the values of its {placeholders}; the one with most literal segments wins.</summary>
        public Route Match(string method, string[] segments, out Dictionary<string, string> values)
        {
            values = null;
            Route best = null;
            int bestLiterals = -1;
            if (!_byMethod.TryGetValue(method, out var routes))
                return null;
            foreach (var route in routes)
            {
                if (route.Segments.Length != segments.Length)
                    continue;
                int literals = 0;
                bool ok = true;
                for (int i = 0; i < segments.Length && ok; i++)
                {
                    if (route.Segments[i].StartsWith("{"))
                        continue;
                    ok = string.Equals(route.Segments[i], segments[i], StringComparison.OrdinalIgnoreCase);
                    literals++;
                }
                if (ok && literals > bestLiterals)
                {
                    best = route;
                    bestLiterals = literals;
                }
            }
            if (best != null)
            {
                values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < segments.Length; i++)
                    if (best.Segments[i].StartsWith("{"))
                        values[best.Segments[i].Trim('{', '}')] = segments[i];
            }
            return best;
        }
    }
}
