// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): the spreadsheet's sheet class, which the screens' view models
// carry to their spreadsheet partial views. No member is called yet: a screen that fills a sheet adds what it sets.
namespace Kendo.Mvc.UI
{
    /// <summary>One sheet of a spreadsheet.</summary>
    public partial class SpreadsheetSheet
    {
    }
}
