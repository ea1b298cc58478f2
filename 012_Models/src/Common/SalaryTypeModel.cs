namespace Models.Common
{
    /// <summary>
    /// A salary type that a pay slip privilege covers: all salaries, cash salaries or bank salaries.
    /// </summary>
    public class SalaryTypeModel
    {
        public int SalaryTypeCode { get; set; }

        public string Name { get; set; }
    }
}
