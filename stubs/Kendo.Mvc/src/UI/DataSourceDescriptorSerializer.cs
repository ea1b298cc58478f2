// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): reads the grid's sort and filter strings,
// e.g. sort "Name-asc~Age-desc" and filter "(Name~contains~'ab'~or~Name~eq~'x')~and~Age~gt~3".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Kendo.Mvc.UI
{
    public static class DataSourceDescriptorSerializer
    {
        public static IList<SortDescriptor> DeserializeSorts(string sort)
        {
            var sorts = new List<SortDescriptor>();
            if (string.IsNullOrWhiteSpace(sort))
                return sorts;

            foreach (var part in sort.Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var dash = part.LastIndexOf('-');
                var member = dash < 0 ? part : part.Substring(0, dash);
                var direction = dash >= 0 && part.Substring(dash + 1).Equals("desc", StringComparison.OrdinalIgnoreCase)
                    ? ListSortDirection.Descending : ListSortDirection.Ascending;
                sorts.Add(new SortDescriptor(member, direction));
            }
            return sorts;
        }

        public static IList<IFilterDescriptor> DeserializeFilters(string filter)
        {
            var filters = new List<IFilterDescriptor>();
            if (string.IsNullOrWhiteSpace(filter))
                return filters;

            var parser = new FilterParser(filter);
            filters.Add(parser.Parse());
            return filters;
        }

        private class Token
        {
            public string Word;      // a bare word: member, operator, and/or, number, true/false/null
            public object Value;     // a quoted string or a datetime'...' value
            public bool IsValue;
            public char Paren;
        }

        private class FilterParser
        {
            private readonly List<Token> tokens = new List<Token>();
            private int position;

            public FilterParser(string text)
            {
                Tokenize(text);
            }

            public IFilterDescriptor Parse()
            {
                var result = ParseOr();
                if (position < tokens.Count)
                    throw new FormatException("Unexpected text in filter expression.");
                return result;
            }

            private IFilterDescriptor ParseOr()
            {
                return ParseLogical(FilterCompositionLogicalOperator.Or, "or", ParseAnd);
            }

            private IFilterDescriptor ParseAnd()
            {
                return ParseLogical(FilterCompositionLogicalOperator.And, "and", ParsePrimary);
            }

            private IFilterDescriptor ParseLogical(FilterCompositionLogicalOperator logical, string word, Func<IFilterDescriptor> next)
            {
                var first = next();
                CompositeFilterDescriptor composite = null;
                while (IsWord(Peek(), word))
                {
                    position++;
                    if (composite == null)
                    {
                        composite = new CompositeFilterDescriptor { LogicalOperator = logical };
                        composite.FilterDescriptors.Add(first);
                    }
                    composite.FilterDescriptors.Add(next());
                }
                return (IFilterDescriptor)composite ?? first;
            }

            private IFilterDescriptor ParsePrimary()
            {
                var token = Next();
                if (token.Paren == '(')
                {
                    var inner = ParseOr();
                    if (Next().Paren != ')')
                        throw new FormatException("Missing ')' in filter expression.");
                    return inner;
                }

                var member = token.Word;
                var op = ParseOperator(Next().Word);
                object value = null;
                var after = Peek();
                if (after != null && after.Paren == 0 && !IsWord(after, "and") && !IsWord(after, "or"))
                    value = ReadValue(Next());
                return new FilterDescriptor(member, op, value);
            }

            private static object ReadValue(Token token)
            {
                if (token.IsValue)
                    return token.Value;
                if (IsWord(token, "null") || IsWord(token, "undefined"))
                    return null;
                if (IsWord(token, "true"))
                    return true;
                if (IsWord(token, "false"))
                    return false;
                decimal number;
                if (decimal.TryParse(token.Word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return number;
                return token.Word;
            }

            private static FilterOperator ParseOperator(string word)
            {
                switch ((word ?? string.Empty).ToLowerInvariant())
                {
                    case "eq": return FilterOperator.IsEqualTo;
                    case "neq": return FilterOperator.IsNotEqualTo;
                    case "lt": return FilterOperator.IsLessThan;
                    case "lte": return FilterOperator.IsLessThanOrEqualTo;
                    case "gt": return FilterOperator.IsGreaterThan;
                    case "gte": return FilterOperator.IsGreaterThanOrEqualTo;
                    case "startswith": return FilterOperator.StartsWith;
                    case "endswith": return FilterOperator.EndsWith;
                    case "contains": return FilterOperator.Contains;
                    case "doesnotcontain": return FilterOperator.DoesNotContain;
                    case "isnull": return FilterOperator.IsNull;
                    case "isnotnull": return FilterOperator.IsNotNull;
                    case "isempty": return FilterOperator.IsEmpty;
                    case "isnotempty": return FilterOperator.IsNotEmpty;
                    default: throw new FormatException("Unknown filter operator '" + word + "'.");
                }
            }

            private static bool IsWord(Token token, string word)
            {
                return token != null && token.Word != null && token.Word.Equals(word, StringComparison.OrdinalIgnoreCase);
            }

            private Token Peek()
            {
                return position < tokens.Count ? tokens[position] : null;
            }

            private Token Next()
            {
                if (position >= tokens.Count)
                    throw new FormatException("Filter expression ends too soon.");
                return tokens[position++];
            }

            private void Tokenize(string text)
            {
                var i = 0;
                while (i < text.Length)
                {
                    var c = text[i];
                    if (c == '~') { i++; continue; }
                    if (c == '(' || c == ')') { tokens.Add(new Token { Paren = c }); i++; continue; }
                    if (c == '\'') { tokens.Add(new Token { IsValue = true, Value = ReadQuoted(text, ref i) }); continue; }

                    var start = i;
                    while (i < text.Length && text[i] != '~' && text[i] != '(' && text[i] != ')' && text[i] != '\'')
                        i++;
                    var word = text.Substring(start, i - start);
                    if (i < text.Length && text[i] == '\'' && word.Equals("datetime", StringComparison.OrdinalIgnoreCase))
                    {
                        // the grid writes dates as datetime'yyyy-MM-ddTHH-mm-ss'
                        var date = DateTime.ParseExact(ReadQuoted(text, ref i), "yyyy-MM-ddTHH-mm-ss", CultureInfo.InvariantCulture);
                        tokens.Add(new Token { IsValue = true, Value = date });
                        continue;
                    }
                    tokens.Add(new Token { Word = word });
                }
            }

            // A quoted string; a doubled quote stands for one quote.
            private static string ReadQuoted(string text, ref int i)
            {
                var builder = new StringBuilder();
                i++;
                while (i < text.Length)
                {
                    if (text[i] == '\'')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '\'') { builder.Append('\''); i += 2; continue; }
                        i++;
                        return builder.ToString();
                    }
                    builder.Append(text[i++]);
                }
                throw new FormatException("Unterminated string in filter expression.");
            }
        }
    }
}
