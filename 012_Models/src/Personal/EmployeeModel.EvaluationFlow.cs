namespace Models.Personal
{
    public partial class EmployeeModel
    {
        /// <summary>The name shown on the evaluation screen's employee cards, in the user's language.</summary>
        public string UserFullName { get; set; }
    }
}
