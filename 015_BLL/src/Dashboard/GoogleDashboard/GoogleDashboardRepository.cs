using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard;

namespace BLL.Dashboard.GoogleDashboard
{
    /// <summary>The general dashboard's categories (table DashboardCategory) and their charts (table DashboardChart).</summary>
    public class GoogleDashboardRepository : BaseRepository
    {
        public GoogleDashboardRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn => LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";

        /// <summary>The active categories, each with its charts.</summary>
        public List<DashboardCategoryModel> GetGoogleDashboardCategories()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var categories = connection.Query<DashboardCategoryModel>(
                    "SELECT DashboardCategoryCode, " + NameColumn + " AS Name FROM DashboardCategory WHERE ISNULL(Active, 1) = 1 ORDER BY DashboardCategoryCode").ToList();
                var charts = connection.Query<DashboardChartModel>(ChartSelect + " ORDER BY SortOrder, DashboardChartCode").ToList();
                foreach (var category in categories)
                    category.Charts = charts.Where(c => c.DashboardCategoryCode == category.DashboardCategoryCode).ToList();
                return categories;
            }
        }

        /// <summary>One category with its charts (an empty category when the code is unknown).</summary>
        public DashboardCategoryModel GetGoogleDashboardCategory(int categoryCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var category = connection.QueryFirstOrDefault<DashboardCategoryModel>(
                    "SELECT DashboardCategoryCode, " + NameColumn + " AS Name FROM DashboardCategory WHERE DashboardCategoryCode = @categoryCode",
                    new { categoryCode }) ?? new DashboardCategoryModel { DashboardCategoryCode = categoryCode };
                category.Charts = connection.Query<DashboardChartModel>(ChartSelect + " WHERE DashboardCategoryCode = @categoryCode ORDER BY SortOrder, DashboardChartCode",
                    new { categoryCode }).ToList();
                return category;
            }
        }

        public DashboardChartModel GetDashboardChart(int chartCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<DashboardChartModel>(ChartSelect + " WHERE DashboardChartCode = @chartCode", new { chartCode });
            }
        }

        private string ChartSelect =>
            "SELECT DashboardChartCode, DashboardCategoryCode, " + NameColumn + " AS Name, ChartType, ActionName, Options, Resources FROM DashboardChart";
    }
}
