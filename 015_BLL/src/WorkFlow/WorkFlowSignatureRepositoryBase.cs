using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>
    /// Signature repositories of the workflow requests: each request type keeps its signatures in its own table
    /// (WF_&lt;Request&gt;Signature), one row a signatory, Turn = 0 on the row whose turn it is (2 on the later steps, 1 once signed), Closed once signed.
    /// </summary>
    public abstract class WorkFlowSignatureRepositoryBase : BaseRepository, IWorkFlowSignatureRepository
    {
        protected WorkFlowSignatureRepositoryBase(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The signature table of the request type.</summary>
        protected abstract string SignatureTable { get; }

        /// <summary>The signature table's column of the signatory.</summary>
        protected virtual string SignerColumn => "UserCode";

        /// <summary>The signatures waiting for the user: the user's turn and not closed yet.</summary>
        public virtual int GetCountByUser(int userCode, int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM " + SignatureTable + " WHERE " + SignerColumn + " = @UserCode AND Turn = 0 AND ISNULL(Closed, 0) = 0",
                    new { UserCode = userCode });
            }
        }
    }
}
