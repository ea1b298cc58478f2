using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Base.Enums;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The configuration parameters (table ConfigParameter, keyed by ConfigKey), their categories
    /// (ConfigCategory) and the values a parameter may take (ConfigLookup), read and written with Dapper.
    /// </summary>
    public class ConfigParameterRepository : BaseRepository, IDisposable
    {
        public ConfigParameterRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private bool IsArabic => LanguageId == Languages.Arabic;

        private string Select =>
            "SELECT ConfigKey, ConfigValue, ConfigCategoryCode, RequestTypeId, " + (IsArabic ? "DescriptionAr" : "DescriptionEn") +
            " AS Description, ConfigLookupGroup, IsVisible, ModifiedBy, ModificationDate FROM ConfigParameter ";

        private string SelectLookup =>
            "SELECT ConfigLookupCode, ConfigLookupGroup, ConfigLookupValue, " + (IsArabic ? "NameAr" : "NameEn") + " AS Name FROM ConfigLookup ";

        /// <summary>The parameter under this key, or null.</summary>
        public ConfigParameterModel GetById(string configKey)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ConfigParameterModel>(Select + "WHERE ConfigKey = @configKey", new { configKey });
            }
        }

        public List<ConfigParameterModel> GetByIdz(List<string> configKeys)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ConfigParameterModel>(Select + "WHERE ConfigKey IN @configKeys ORDER BY ConfigKey", new { configKeys }).ToList();
            }
        }

        public List<ConfigParameterModel> GetByCategory(int configCategoryCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ConfigParameterModel>(Select + "WHERE ConfigCategoryCode = @configCategoryCode ORDER BY ConfigKey", new { configCategoryCode }).ToList();
            }
        }

        /// <summary>The parameters of one request type's settings.</summary>
        public List<ConfigParameterModel> GetByRequestType(int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ConfigParameterModel>(Select + "WHERE RequestTypeId = @requestTypeId ORDER BY ConfigKey", new { requestTypeId }).ToList();
            }
        }

        /// <summary>The request types that have workflow settings.</summary>
        public List<int?> GetRequestTypeIdz()
        {
            return GetRequestTypeIdzOfCategory((int)ConfigParameterCategory.WorkFlow);
        }

        /// <summary>The request types that have academic request settings.</summary>
        public List<int?> GetAcademicRequestTypeIdz()
        {
            return GetRequestTypeIdzOfCategory((int)ConfigParameterCategory.AcademicRequests);
        }

        private List<int?> GetRequestTypeIdzOfCategory(int configCategoryCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int?>("SELECT DISTINCT RequestTypeId FROM ConfigParameter WHERE ConfigCategoryCode = @configCategoryCode AND RequestTypeId IS NOT NULL",
                    new { configCategoryCode }).ToList();
            }
        }

        /// <summary>Every category, each with its visible parameters.</summary>
        public List<ConfigCategoryModel> GetAllConfigCategoriesByIdz()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return GetAllConfigCategoriesByIdz(connection.Query<int>("SELECT ConfigCategoryCode FROM ConfigCategory").ToList());
            }
        }

        /// <summary>The categories asked for, each with its visible parameters.</summary>
        public List<ConfigCategoryModel> GetAllConfigCategoriesByIdz(List<int> configCategoryCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var categories = connection.Query<ConfigCategoryModel>("SELECT ConfigCategoryCode, " + (IsArabic ? "NameAr" : "NameEn") +
                    " AS Name FROM ConfigCategory WHERE ConfigCategoryCode IN @configCategoryCodes ORDER BY ConfigCategoryCode", new { configCategoryCodes }).ToList();
                var parameters = connection.Query<ConfigParameterModel>(Select + "WHERE ConfigCategoryCode IN @configCategoryCodes AND IsVisible = 1 ORDER BY ConfigKey",
                    new { configCategoryCodes }).ToList();
                categories.ForEach(c => c.ConfigParameters = parameters.Where(p => p.ConfigCategoryCode == c.ConfigCategoryCode).ToList());
                return categories;
            }
        }

        /// <summary>The values that a parameter of this lookup group may take.</summary>
        public List<ConfigLookupModel> GetConfigLookups(string configLookupGroup)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ConfigLookupModel>(SelectLookup + "WHERE ConfigLookupGroup = @configLookupGroup ORDER BY ConfigLookupCode", new { configLookupGroup }).ToList();
            }
        }

        public ConfigLookupModel GetConfigLookupsNameByConfigLookupCode(int configLookupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ConfigLookupModel>(SelectLookup + "WHERE ConfigLookupCode = @configLookupCode", new { configLookupCode });
            }
        }

        /// <summary>Writes the value of each key given, in one transaction. OperationResult is the number of rows written.</summary>
        public void Save(Dictionary<string, string> values, int userCode, DateTime modificationDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    OperationResult = connection.Execute(
                        "UPDATE ConfigParameter SET ConfigValue = @ConfigValue, ModifiedBy = @userCode, ModificationDate = @modificationDate WHERE ConfigKey = @ConfigKey",
                        values.Select(p => new { ConfigKey = p.Key, ConfigValue = p.Value, userCode, modificationDate }), transaction);
                    transaction.Commit();
                }
            }
        }

        public void Edit(ConfigParameterModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE ConfigParameter SET ConfigValue = @ConfigValue, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate WHERE ConfigKey = @ConfigKey", model);
            }
        }

        public void Dispose()
        {
        }
    }
}
