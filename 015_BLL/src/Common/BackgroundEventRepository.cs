using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The BackgroundEvent table on SQL Server, read and written with Dapper. After a save OperationResult
    /// holds the event's code (0 when nothing was saved), as the screen files the picture under it.
    /// </summary>
    public class BackgroundEventRepository : BaseRepository, IRepository<BackgroundEventModel, int>
    {
        public BackgroundEventRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                return "SELECT Code, ClientCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS DisplayName, DateFtom, DateTo, FileName FROM BackgroundEvent ";
            }
        }

        public List<BackgroundEventModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<BackgroundEventModel>(Select + "ORDER BY DateFtom DESC").ToList();
            }
        }

        public BackgroundEventModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<BackgroundEventModel>(Select + "WHERE Code = @id", new { id });
            }
        }

        /// <summary>
        /// The event whose period holds today (the latest starting one), or an empty model when none does.
        /// </summary>
        public BackgroundEventModel GetBackgroundImage(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.QueryFirstOrDefault<BackgroundEventModel>(
                    Select + "WHERE CAST(@today AS date) BETWEEN CAST(DateFtom AS date) AND CAST(DateTo AS date) ORDER BY DateFtom DESC",
                    new { today = DateTime.Now.Date }) ?? new BackgroundEventModel();
            }
        }

        /// <summary>
        /// True when another event's period shares a day with the model's (the controller answers -2 with MsgOverlapBetweenLabe).
        /// </summary>
        private static bool Overlaps(SqlConnection connection, BackgroundEventModel model)
        {
            return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM BackgroundEvent WHERE Code <> ISNULL(@Code, 0) AND ClientCode = @ClientCode " +
                "AND CAST(DateFtom AS date) <= CAST(@DateTo AS date) AND CAST(DateTo AS date) >= CAST(@DateFtom AS date)", model) > 0;
        }

        public int Add(BackgroundEventModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (Overlaps(connection, model))
                {
                    OperationResult = -2;
                    return 0;
                }

                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO BackgroundEvent (ClientCode, Name, Arabic_Name, DateFtom, DateTo, FileName) " +
                    "VALUES (@ClientCode, @Name, @Arabic_Name, @DateFtom, @DateTo, @FileName); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code;
                return code;
            }
        }

        public void Edit(BackgroundEventModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (Overlaps(connection, model))
                {
                    OperationResult = -2;
                    return;
                }

                int rows = connection.Execute(
                    "UPDATE BackgroundEvent SET ClientCode = @ClientCode, Name = @Name, Arabic_Name = @Arabic_Name, DateFtom = @DateFtom, " +
                    "DateTo = @DateTo, FileName = @FileName WHERE Code = @Code", model);
                OperationResult = rows > 0 ? model.Code.GetValueOrDefault() : 0;
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM BackgroundEvent WHERE Code = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
