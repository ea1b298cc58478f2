namespace Models.Personal
{
    /// <summary>An employee's net salary of a closed month and the address the pay slip goes to.</summary>
    public class ResultNetModel
    {
        public int EmployeeCode { get; set; }
        public string EMail { get; set; }
        public double Net { get; set; }
    }
}
