using Models.Base;

namespace BLL.Personal
{
    public partial class EmployeeRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public EmployeeRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }
    }
}
