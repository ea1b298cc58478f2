// The Appraisal controllers import these namespaces but use nothing in them; each marker only makes its namespace exist.
namespace Models.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace Models.EmployeeProfile
{
    internal static class NamespaceMarker
    {
    }
}

namespace ERPWeb.Properties
{
    internal static class NamespaceMarker
    {
    }
}

namespace ERPWeb.Filters
{
    internal static class NamespaceMarker
    {
    }
}

namespace NotificationService.Appraisal.BLL
{
    internal static class NamespaceMarker
    {
    }
}

namespace SSTArchitectureBase.CustomExceptions.ForController
{
    internal static class NamespaceMarker
    {
    }
}
