namespace Models.Personal
{
    /// <summary>One item of an employee's salary (table EmployeeBasis): its band (table Basis) and amount.</summary>
    public class SalaryItemModel
    {
        public int BandCode { get; set; }
        public string BandName { get; set; }
        public double? ItemValue { get; set; }
    }
}
