using System;
using System.IO;
using OfficeOpenXml;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    // The overtime sheet's Excel package as the overtime request screen uses it (EPPlus 5's members). The site references
    // EPPlus 4.5.3.3 (LGPL), whose package is sealed, has no licence context and counts worksheets from 1: this wrapper
    // keeps the setting (it does nothing) and counts worksheets from 0.
    public class ExcelPackage : IDisposable
    {
        private readonly OfficeOpenXml.ExcelPackage package;

        public ExcelPackage() : this(new OfficeOpenXml.ExcelPackage())
        {
        }

        public ExcelPackage(Stream newStream) : this(new OfficeOpenXml.ExcelPackage(newStream))
        {
        }

        private ExcelPackage(OfficeOpenXml.ExcelPackage package)
        {
            this.package = package;
            package.Compatibility.IsWorksheets1Based = false;
        }

        public static LicenseContext LicenseContext { get; set; }

        public ExcelWorkbook Workbook => package.Workbook;

        public void SaveAs(Stream outputStream) => package.SaveAs(outputStream);

        public void Dispose() => package.Dispose();
    }

    public enum LicenseContext
    {
        NonCommercial,
        Commercial
    }
}
