namespace Models.Personal
{
    /// <summary>A way of counting vacation days (table VacationCalculationWay), for the drop-down lists.</summary>
    public partial class VacationCalculationWayModel
    {
        public int VacationCalculationWayCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the user's language.</summary>
        public string DisplayName { get; set; }
    }
}
