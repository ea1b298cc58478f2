/*
 * Plain view-model types for dashboards, charts, window messages and training notifications. Only
 * GoogleChartModel has logic: it turns its jagged ChartData array into JSON text for a page.
 */
using Models.Base;
using System;
using System.Collections.Generic;

namespace ERPWeb.Models
{
    public class GoogleDashboardCategoryModel
    {
        public int DashboardCategoryCode { get; set; }

        public string Name { get; set; }

        public string Arabic_Name { get; set; }

        public List<DashboardCategoryLabelModel> Labels { get; set; }
    }

    public class GoogleChartModel
    {
        public string GoogleChartId { get; set; }

        public object[][] ChartData { get; set; }

        public string ChartOptions { get; set; }

        public string SerializedData {
            get {
                // Serializes again on every read. A null ChartData gives an empty string, and rows
                // {"Item","Qty"} and {"A",5} give [["Item","Qty"],["A",5]].
                return this.ChartData == null ? string.Empty : System.Text.Json.JsonSerializer.Serialize(this.ChartData);
            }
        }
    }
    public class WindowMessage
    {
        public string Message { get; set; }

        public string WindowName { get; set; }

        public bool IsPopup { get; set; }
    }
    public class TrainingNotificationModel
    {
        public int? CoursePlanCode { get; set; }

        public string CourseName { get; set; }

        public string CourseCount { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }
    }
}
