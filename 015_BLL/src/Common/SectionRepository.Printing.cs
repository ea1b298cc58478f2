using Models.Base;

namespace BLL.Common
{
    public partial class SectionRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public SectionRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }
    }
}
