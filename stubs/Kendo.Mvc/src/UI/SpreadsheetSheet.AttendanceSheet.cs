// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): the spreadsheet sheet's rows, columns and cells that the attendance
// sheet screen fills and reads back (plain data holders; the real component renders them in the browser).
using System.Collections.Generic;

namespace Kendo.Mvc.UI
{
    public partial class SpreadsheetSheet
    {
        public string Name { get; set; }
        public List<SpreadsheetSheetRow> Rows { get; set; } = new List<SpreadsheetSheetRow>();
        public List<SpreadsheetSheetColumn> Columns { get; set; } = new List<SpreadsheetSheetColumn>();
        public int? FrozenRows { get; set; }
    }

    /// <summary>One row of a spreadsheet sheet.</summary>
    public partial class SpreadsheetSheetRow
    {
        public int? Index { get; set; }
        public double? Height { get; set; }
        public List<SpreadsheetSheetRowCell> Cells { get; set; } = new List<SpreadsheetSheetRowCell>();
    }

    /// <summary>One cell of a spreadsheet row.</summary>
    public partial class SpreadsheetSheetRowCell
    {
        public int? Index { get; set; }
        public object Value { get; set; }
        public string Formula { get; set; }
        public string Comment { get; set; }
        public string Background { get; set; }
        public string Color { get; set; }
        public double? FontSize { get; set; }
        public bool? Bold { get; set; }
        public bool? Wrap { get; set; }
        public bool? Enable { get; set; }
        public SpreadsheetTextAlign? TextAlign { get; set; }
        public SpreadsheetVerticalAlign? VerticalAlign { get; set; }
    }

    /// <summary>One column of a spreadsheet sheet.</summary>
    public partial class SpreadsheetSheetColumn
    {
        public int? Index { get; set; }
        public double? Width { get; set; }
    }

    public enum SpreadsheetTextAlign
    {
        Left,
        Center,
        Right,
        Justify
    }

    public enum SpreadsheetVerticalAlign
    {
        Top,
        Center,
        Bottom
    }
}
