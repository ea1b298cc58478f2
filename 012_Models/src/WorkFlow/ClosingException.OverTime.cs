using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A request type whose closing some employees are excepted from.</summary>
    public partial class RequestTypeClosingExceptionModel
    {
        public int? RequestTypeClosingExceptionId { get; set; }
        public int RequestTypeId { get; set; }
    }

    /// <summary>What the closing exceptions screen sends: a request type and the employees excepted.</summary>
    public partial class RequestTypeClosingExceptionListModelDto
    {
        public int RequestTypeId { get; set; }
        public List<EmployeeClosingExceptionModel> EmployeeClosingExceptions { get; set; }
    }

    /// <summary>An employee excepted from a request type's closing.</summary>
    public partial class EmployeeClosingExceptionModel
    {
        public int EmployeeCode { get; set; }
    }
}
