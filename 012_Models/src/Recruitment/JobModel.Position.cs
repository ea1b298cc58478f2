namespace Models.Recruitment
{
    /// <summary>A job as a position of the organisation (table Position): the undeclared positions a candidate may choose.</summary>
    public partial class JobModel
    {
        public string PositionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }
}
