/*
 * Adds four nullable columns to the MachineData table when none of them exist yet. It uses
 * AppConfiguration.AppConnection, so the connection string must be set first. All errors are
 * swallowed.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Web;

namespace MachineApp.Helper
{
    public class DatabaseScriptRunner
    {
        /// <summary>
        /// Resolved once, when the instance is created, and null when there is no current HTTP
        /// request.
        /// </summary>
        private readonly string scriptFilePath = HttpContext.Current?.Server.MapPath("~/DBScript/Script.txt");

        public async Task RunScriptAsync()
        {
            string checkColumnsQuery = @"
            SELECT COUNT(*) 
            FROM INFORMATION_SCHEMA.COLUMNS 
            WHERE TABLE_NAME = 'MachineData' 
            AND COLUMN_NAME IN ('PathUrlSolutionMachine', 'UserNameSolution', 'PasswordSolution', 'DeviceMachine');";

            string alterTableScript = @"
            ALTER TABLE MachineData
            ADD 
            PathUrlSolutionMachine NVARCHAR(255) NULL,
            UserNameSolution NVARCHAR(255) NULL,
            PasswordSolution NVARCHAR(255) NULL,
            DeviceMachine INT NULL;";

            // Any failure, including a null connection string or a SQL error, is caught and
            // discarded, so awaiting callers never see an exception.
            try
            {
                using (SqlConnection connection = new SqlConnection(AppConfiguration.AppConnection))
                {
                    await connection.OpenAsync();

                    using (SqlCommand checkCommand = new SqlCommand(checkColumnsQuery, connection))
                    {
                        // The count ranges from 0 to 4 for one MachineData table. The ALTER runs
                        // only at 0, so if 1 to 3 of the columns already exist, nothing is added.
                        int columnCount = (int)await checkCommand.ExecuteScalarAsync();

                        if (columnCount == 0)
                        {
                            using (SqlCommand alterCommand = new SqlCommand(alterTableScript, connection))
                            {
                                await alterCommand.ExecuteNonQueryAsync();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
