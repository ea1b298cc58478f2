/*
 * Builds the SQL Server connection string from the ServerName and DatabaseName app settings and
 * the credential properties below, then proves it by opening a connection. SetConnectionString
 * must run before anything reads AppConnection, since DatabaseScriptRunner and other callers use
 * that shared static value. GroupCode turns a comma-separated setting into integers each time it
 * is read.
 */
using MachineApp.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Net.Http;
using System.Threading;

namespace MachineApp.Helper
{
    public static class AppConfiguration
    {
        private static string ServerName => ConfigurationManager.AppSettings["ServerName"];
        private static string DatabaseName => ConfigurationManager.AppSettings["DatabaseName"];
        private static string DisTableName => ConfigurationManager.AppSettings["DisTableName"];

        /// <summary>
        /// Null until SetConnectionString runs. It is assigned before the check, so it keeps the
        /// new string even when the check throws.
        /// </summary>
        public static string AppConnection { get; private set; }
        /// <summary>
        /// The "GroupCode" setting is re-read and re-parsed on every access. For example, "1, 2,3"
        /// gives [1, 2, 3], because Convert.ToInt32 accepts surrounding spaces. A missing key fails
        /// on Split, and an empty or non-numeric entry throws FormatException.
        /// </summary>
        public static List<Int32> GroupCode
        {
            get
            {
                List<Int32> GroupCode = new List<Int32>();

                var GroupCodeCount = ConfigurationManager.AppSettings["GroupCode"].Split(',').Length;


                for (int i = 0; i < GroupCodeCount; i++)
                {
                    GroupCode.Add(Convert.ToInt32(ConfigurationManager.AppSettings["GroupCode"].Split(',')[i]));
                }
                return GroupCode;

            }
            
        }
        public static string PasswordDataBase
        {
            get
            {

                var pass = "YOUR_DB_PASSWORD";
                return pass;
            }
        }
        public static string UserIdDataBase
        {
            get
            {
                var pass = "YOUR_DB_USER";
                return pass;
            }
        }
        public static void SetConnectionString()
        {
            try
            {

                // The timeout is given in seconds, and MultipleActiveResultSets lets several
                // commands share one open connection.
                var connectionString = "data source=" + ServerName + ";initial catalog=" + DatabaseName + ";persist security info=True;Connection Timeout=5600;user id=" + UserIdDataBase + ";password=" +
               PasswordDataBase + "; MultipleActiveResultSets=True;App=EntityFramework;";

                AppConnection = connectionString;

                // A failed check throws "Invalid Connection", and the catch below wraps that again
                // as "Invalid Set Connection".
                CheckConnectionStringValid();
            }
            catch (Exception ex)
            {
                throw new Exception("Invalid Set Connection", ex);
            }

        }


        /// <summary>
        /// Opens and closes a real connection with the current AppConnection, so it fails if the
        /// server is unreachable or login is rejected.
        /// </summary>
        public static void CheckConnectionStringValid()
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(AppConnection))
                {
                    sqlConnection.Open();
                    sqlConnection.Close();
                }
            }
            catch (Exception ex)
            {

                throw new Exception("Invalid Connection", ex);
            }
        }



    }
}
