using Models.Base;

namespace BLL.Base
{
    /// <summary>
    /// Base of every repository: the connection string it opens and the language its names are read in.
    /// </summary>
    public abstract class BaseRepository
    {
        public int OperationResult { get; set; }

        protected Languages LanguageId { get; private set; }

        protected string ConnectionString { get; private set; }

        protected BaseRepository(string connectionString, Languages languageId)
        {
            this.ConnectionString = connectionString;
            this.LanguageId = languageId;
        }
    }
}
