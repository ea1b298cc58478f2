/*
 * Defines an enumeration with one member, Plan1, explicitly numbered 1.
 */
namespace ERPWeb.Helper
{
    public enum AzureServicePlanEnum
    {
        Plan1 = 1,
    }
}
