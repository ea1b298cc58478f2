namespace ERPWeb
{
    public static partial class Enums
    {
        /// <summary>The employees an e-mail group, pay slip or vacation-due mail takes (Employee.EmployeeType: 0 permanent, 1 casual; 2 both).</summary>
        public enum NotifEmployeeTypes : byte
        {
            Normal = 0,
            Casual = 1,
            All = 2
        }
    }
}
