namespace Models.Personal
{
    public partial class EmployeeModel
    {
        /// <summary>The employee's sex (true a man, false a woman, null not recorded); picks the default picture on the evaluation curve.</summary>
        public bool? Sex { get; set; }
    }
}
