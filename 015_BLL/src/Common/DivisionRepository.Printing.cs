using Models.Base;

namespace BLL.Common
{
    public partial class DivisionRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public DivisionRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }
    }
}
