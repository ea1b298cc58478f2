using Models.Base;

namespace BLL.Personal
{
    public partial class PositionRepository
    {
        /// <summary>For report printing, which reads names in both languages itself.</summary>
        public PositionRepository(string connectionString) : this(connectionString, Languages.English)
        {
        }
    }
}
