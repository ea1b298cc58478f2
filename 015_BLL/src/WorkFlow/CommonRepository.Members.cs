using System.Data.SqlClient;
using Dapper;
using Models.Common;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The payroll periods as the request screens read them, and the log of the WhatsApp notifications.</summary>
    public partial class CommonRepository
    {
        /// <summary>
        /// The last closed period with StartPeriodTransaction, the day a period's transactions start (setting
        /// WFStartPeriodTransaction, 1 when unset); withStartDay false leaves the day 0.
        /// </summary>
        public ClosingModel GetMaxClosingYearMonthByConfig(bool withStartDay = true)
        {
            var closing = GetMaxClosingYearMonth();
            if (withStartDay)
            {
                using (var connection = new SqlConnection(ConnectionString))
                {
                    int day;
                    closing.StartPeriodTransaction = int.TryParse(connection.QueryFirstOrDefault<string>(
                        "SELECT ConfigValue FROM ConfigParameter WHERE ConfigKey = @key", new { key = "WFStartPeriodTransaction" }), out day) && day > 0 ? day : 1;
                }
            }
            return closing;
        }

        /// <summary>
        /// The period whose salary the employee's salary details show: when the payroll is calculated before it
        /// is closed (salHaveMoreCalc), the period after the last closed one; otherwise the last closed one.
        /// </summary>
        public ClosingModel GetMaxClosingYearMonthForMyEmpSalaryDetail(bool salHaveMoreCalc)
        {
            var closing = GetMaxClosingYearMonth();
            if (salHaveMoreCalc && closing.PYear > 0)
            {
                if (closing.Period >= 12)
                {
                    closing.PYear++;
                    closing.Period = 1;
                }
                else
                    closing.Period++;
            }
            return closing;
        }

        /// <summary>Logs a WhatsApp notification; OperationResult is 1 when logged.</summary>
        public void SaveWhatsAppNotificationLog(WhatsAppNotificationLogDto log)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "INSERT INTO WhatsAppNotificationLog (TransactionCode, RequestTypeId, Mobile, Status, ResponseMessage, AppModuleCode, CreatedBy, CreationDate) " +
                    "VALUES (@TransactionCode, @RequestTypeId, @Mobile, @Status, @ResponseMessage, @AppModuleCode, @CreatedBy, GETDATE())", log);
            }
        }
    }
}
