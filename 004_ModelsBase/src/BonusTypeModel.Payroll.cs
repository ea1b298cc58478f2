namespace Models.Base
{
    public partial class BonusTypeModel
    {
        /// <summary>The serial and names of the bonus type, as the payroll API's bonus type screen shows them.</summary>
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
