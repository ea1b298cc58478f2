// Stand-in for RazorEngine's static Razor.Parse: fills a mail template from its model. It does not
// compile Razor; it writes the model's members where the template names them: @Model.Name,
// @Model.Employee.Name, @(Model.Name) (HTML-encoded, as Razor writes them), @Raw(Model.Name)
// (as is), and @@ for a literal @. The "@model Type" line the callers put first is dropped.
using System;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using RazorEngine.Templating;

namespace RazorEngine
{
    public static class Razor
    {
        private static readonly Regex ModelDirective = new Regex(@"\A\s*@model[ \t]+[^\r\n]*(\r?\n)?");

        private static readonly Regex Expression = new Regex(
            @"@@|@Raw\(\s*Model((?:\.\w+)+)\s*\)|@\(\s*Model((?:\.\w+)+)\s*\)|@Model((?:\.\w+)+)");

        public static string Parse(string razorTemplate, object model)
        {
            if (razorTemplate == null)
                throw new ArgumentNullException("razorTemplate");

            var template = ModelDirective.Replace(razorTemplate, string.Empty, 1);
            return Expression.Replace(template, match =>
            {
                if (match.Value == "@@")
                    return "@";
                if (match.Groups[1].Success)
                    return Convert.ToString(Evaluate(model, match.Groups[1].Value));
                var path = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
                return WebUtility.HtmlEncode(Convert.ToString(Evaluate(model, path)));
            });
        }

        private static object Evaluate(object model, string path)
        {
            var value = model;
            var type = model == null ? typeof(object) : model.GetType();
            foreach (var name in path.TrimStart('.').Split('.'))
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                var field = property == null ? type.GetField(name, BindingFlags.Public | BindingFlags.Instance) : null;
                if (property == null && field == null)
                    throw new TemplateCompilationException("'" + type.FullName + "' does not contain a definition for '" + name + "'");
                if (value == null)
                    throw new NullReferenceException("Model" + path + ": '" + name + "' is read from a null value.");
                value = property != null ? property.GetValue(value, null) : field.GetValue(value);
                type = property != null ? property.PropertyType : field.FieldType;
            }
            return value;
        }
    }
}

namespace RazorEngine.Templating
{
    /// <summary>Thrown when a template names a member that its model does not have.</summary>
    public class TemplateCompilationException : Exception
    {
        public TemplateCompilationException(string message) : base(message)
        {
        }
    }
}
