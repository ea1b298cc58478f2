namespace ERPWeb.Helper
{
    /// <summary>The values written into a Crystal report's formula fields (each a formula text, e.g. "'text'" or "{Table.Column}").</summary>
    public partial class FormulaFieldModel
    {
        public string Company { get; set; }
        public string GroupBy { get; set; }
        public string MyGroup { get; set; }
        public string MyGroupName { get; set; }
        public string MyName { get; set; }
        public string Cond { get; set; }
        public string MySort { get; set; }
        public string Notes { get; set; }
        public string SeparatePage { get; set; }
        public string UserName { get; set; }
        public string ImageLogo { get; set; }
        public string BirthMonth { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string MyMonth { get; set; }
        public string MyYear { get; set; }
        public string Month2 { get; set; }
        public string Year2 { get; set; }
    }
}
