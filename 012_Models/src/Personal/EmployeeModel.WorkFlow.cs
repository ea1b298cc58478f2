namespace Models.Personal
{
    public partial class EmployeeModel
    {
        /// <summary>The birth date as the screens show it (text).</summary>
        public string BirthDateStr { get; set; }
        /// <summary>The name of the establishment (foundation) the employee is registered under.</summary>
        public string FoundationName { get; set; }
    }
}
