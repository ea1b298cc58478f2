namespace Models.Common
{
    public partial class SecurityUserModel
    {
        /// <summary>Name of the user's security group, where a list query joins it.</summary>
        public string SecurityGroupName { get; set; }

        /// <summary>Name of the user's employee, where a list query joins it.</summary>
        public string EmployeeName { get; set; }
    }
}
