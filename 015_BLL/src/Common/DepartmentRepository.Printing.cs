using Models.Base;

namespace BLL.Common
{
    public partial class DepartmentRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public DepartmentRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }
    }
}
