using System.Data.SqlClient;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The types of the administrative decisions (table AC_DecisionType), each with its own serial prefix.</summary>
    public class DecisionTypeRepository : AdminCommTableRepository<DecisionTypeModel>
    {
        public DecisionTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string Table => "AC_DecisionType";

        protected override string CodeColumn => "DecisionTypeCode";

        protected override string[] Columns => new[] { "Name", "Arabic_Name", "DecisionTypeSerial" };

        /// <summary>-1: a decision is of this type.</summary>
        protected override (string Table, string Column, int Result)[] UsedBy => new[] { ("AC_Decision", "DecisionTypeCode", -1) };

        public bool IsDecisionTypeSerialExist(int? decisionTypeCode, string decisionTypeSerial) => Exists("DecisionTypeSerial", decisionTypeCode, decisionTypeSerial);

        public bool IsEnglishNameAvailableExist(int? decisionTypeCode, string name) => Exists("Name", decisionTypeCode, name);

        public bool IsArabicNameAvailableExist(int? decisionTypeCode, string arabicName) => Exists("Arabic_Name", decisionTypeCode, arabicName);

        /// <summary>True when another type (not the one being edited) has the value in the column.</summary>
        private bool Exists(string column, int? decisionTypeCode, string value)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_DecisionType WHERE " + column + " = @value AND (@decisionTypeCode IS NULL OR DecisionTypeCode <> @decisionTypeCode)",
                    new { value, decisionTypeCode }) > 0;
            }
        }
    }
}
