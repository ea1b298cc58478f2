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

        /// <summary>The connection string, for the layer's helpers that work on any repository (the track screen's pending-request checks).</summary>
        internal string Connection => ConnectionString;

        /// <summary>A repository is used only once TransactionScope is mended (see MonoTransactions).</summary>
        static BaseRepository() => MonoTransactions.Mend();

        protected BaseRepository(string connectionString, Languages languageId)
        {
            this.ConnectionString = connectionString;
            this.LanguageId = languageId;
        }
    }
}
