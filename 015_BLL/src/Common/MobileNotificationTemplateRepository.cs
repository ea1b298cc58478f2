using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.Common
{
    /// <summary>
    /// The mobile notifications' templates (table MobileNotificationTemplate) and their kinds (MobileNotificationType),
    /// read and written with Dapper. A template is for one kind and, optionally, one request type (WF_RequestType).
    /// </summary>
    public class MobileNotificationTemplateRepository : BaseRepository
    {
        private static readonly string[] SortColumns = { "MobileNotificationTemplateCode", "MobileNotificationTypeName", "RequestTypeName" };

        public MobileNotificationTemplateRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private bool IsArabic => LanguageId == Languages.Arabic;

        private string Select =>
            "SELECT t.MobileNotificationTemplateCode, t.MobileNotificationTypeCode, " + (IsArabic ? "mt.Arabic_Name" : "mt.Name") + " AS MobileNotificationTypeName, " +
            "t.RequestTypeCode, " + (IsArabic ? "rt.RequestTypeName" : "rt.RequestTypeNameEn") + " AS RequestTypeName, t.Body, t.Arabic_Body " +
            "FROM MobileNotificationTemplate t LEFT JOIN MobileNotificationType mt ON mt.MobileNotificationTypeCode = t.MobileNotificationTypeCode " +
            "LEFT JOIN WF_RequestType rt ON rt.RequestTypeId = t.RequestTypeCode ";

        /// <summary>The templates, or those of one request type, a page at a time (by code unless the page sorts).</summary>
        public PagingResult<MobileNotificationTemplateModel> GetAll(PagingRequest paging, int? requestTypeCode)
        {
            string where = requestTypeCode.HasValue ? "WHERE RequestTypeCode = @requestTypeCode " : string.Empty;
            var sorts = (paging?.Sort ?? new SortObject[0]).Where(p => SortColumns.Contains(p.ColumnName))
                .Select(p => p.ColumnName + (p.SortDirection == SortDirection.Descending ? " DESC" : " ASC")).ToList();
            string orderBy = "ORDER BY " + (sorts.Count > 0 ? string.Join(", ", sorts) : "MobileNotificationTemplateCode");
            int take = paging != null && paging.PageSize > 0 ? paging.PageSize : int.MaxValue;
            int skip = paging != null && paging.PageSize > 0 ? (Math.Max(paging.Page, 1) - 1) * paging.PageSize : 0;
            var parameters = new { requestTypeCode, skip, take };
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new PagingResult<MobileNotificationTemplateModel>
                {
                    Count = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM MobileNotificationTemplate " + where, parameters),
                    Items = connection.Query<MobileNotificationTemplateModel>("SELECT * FROM (" + Select + ") x " + where + orderBy +
                        " OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList()
                };
            }
        }

        public MobileNotificationTemplateModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<MobileNotificationTemplateModel>(Select + "WHERE t.MobileNotificationTemplateCode = @id", new { id });
            }
        }

        /// <summary>Adds the template; returns its new code (OperationResult is the number of rows written).</summary>
        public int Add(MobileNotificationTemplateModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO MobileNotificationTemplate (MobileNotificationTypeCode, RequestTypeCode, Body, Arabic_Body) " +
                    "VALUES (@MobileNotificationTypeCode, @RequestTypeCode, @Body, @Arabic_Body); SELECT CAST(SCOPE_IDENTITY() AS INT)", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(MobileNotificationTemplateModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE MobileNotificationTemplate SET MobileNotificationTypeCode = @MobileNotificationTypeCode, RequestTypeCode = @RequestTypeCode, " +
                    "Body = @Body, Arabic_Body = @Arabic_Body WHERE MobileNotificationTemplateCode = @MobileNotificationTemplateCode", model);
            }
        }

        /// <summary>The kinds of mobile notification, for a drop-down list.</summary>
        public List<MobileNotificationTypeModel> GetMobileNotificationTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MobileNotificationTypeModel>("SELECT MobileNotificationTypeCode, Name, Arabic_Name, " + (IsArabic ? "Arabic_Name" : "Name") +
                    " AS DisplayName FROM MobileNotificationType ORDER BY MobileNotificationTypeCode").ToList();
            }
        }

        /// <summary>
        /// The template of this kind for the request type; a template of the kind kept for every request type (no request type)
        /// serves when the request type has none of its own.
        /// </summary>
        public MobileNotificationTemplateModel GetTemplateByNotificationTypeForRequest(int notificationTypeCode, int? requestType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<MobileNotificationTemplateModel>(Select +
                    "WHERE t.MobileNotificationTypeCode = @notificationTypeCode AND (t.RequestTypeCode = @requestType OR t.RequestTypeCode IS NULL) " +
                    "ORDER BY CASE WHEN t.RequestTypeCode IS NULL THEN 1 ELSE 0 END", new { notificationTypeCode, requestType });
            }
        }

        /// <summary>
        /// The merge fields a template of the request type may use: an object whose properties with a Display attribute are the
        /// fields. No request type's fields class exists yet in the models, so every type has none (an empty list on the screen).
        /// </summary>
        public object GetDynamicFieldsByRequestType(int requestType)
        {
            return new object();
        }
    }
}
