namespace ERPWeb.Models
{
    /// <summary>A label of a dashboard category.</summary>
    public class DashboardCategoryLabelModel
    {
    }
}
