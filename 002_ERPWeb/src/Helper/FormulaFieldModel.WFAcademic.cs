namespace ERPWeb.Helper
{
    public partial class FormulaFieldModel
    {
        /// <summary>The code of the user who prints the report (the academic report pages set it).</summary>
        public int SecurityUserLogin { get; set; }
    }
}
