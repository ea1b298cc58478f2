using Models.Base;

namespace BLL.Common
{
    public partial class LocationRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public LocationRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }
    }
}
