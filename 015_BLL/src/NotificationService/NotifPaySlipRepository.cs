using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.NotificationService
{
    /// <summary>
    /// Pay slip mails and the payroll months they are about (Dapper). Month names come from EmailMonths (EmailMonthCode, Name,
    /// Arabic_Name); the last closed payroll month from the payroll database's MonthClosing (PYear, Period, IsClosed).
    /// </summary>
    public partial class NotifPaySlipRepository : BaseRepository
    {
        protected string PayrollConnection { get; }
        protected string ReportPath { get; }
        protected string ImagePath { get; }

        public NotifPaySlipRepository(string connectionString, Languages language, string payrollConnection, string reportPath, string imagePath)
            : base(connectionString, language)
        {
            PayrollConnection = payrollConnection;
            ReportPath = reportPath;
            ImagePath = imagePath;
        }

        /// <summary>The name of a payroll month (EmailMonths) in the user's language.</summary>
        public string GetEmailMonthName(byte month)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>(
                    "SELECT CASE WHEN @language = 1 THEN Arabic_Name ELSE Name END FROM EmailMonths WHERE EmailMonthCode = @month",
                    new { language = (int)LanguageId, month = (int)month }).FirstOrDefault();
            }
        }

        /// <summary>The last closed payroll month and its year; 0 (and the year 0) when no month is closed.</summary>
        public byte GetMaxClosingMonthByConfig(out short pYear)
        {
            using (var connection = new SqlConnection(PayrollConnection))
            {
                var last = connection.Query(
                    "SELECT TOP 1 CAST(PYear AS smallint) AS PYear, CAST(Period AS tinyint) AS Period FROM MonthClosing WHERE IsClosed = 1 " +
                    "ORDER BY PYear DESC, Period DESC").FirstOrDefault();
                if (last == null)
                {
                    pYear = 0;
                    return 0;
                }
                pYear = (short)last.PYear;
                return (byte)last.Period;
            }
        }
    }
}
