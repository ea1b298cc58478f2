using Models.Base;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public LookupRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }
    }
}
