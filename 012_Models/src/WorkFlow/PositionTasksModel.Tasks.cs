using SSTArchitectureBase.Paging;

namespace Models.WorkFlow
{
    /// <summary>A task of a position (the Attendance web API's PositionTasks), as the position tasks screen and its Excel upload fill it.</summary>
    public partial class PositionTasksModel
    {
        public string TaskCode { get; set; }
        public string TaskName { get; set; }
        public string TaskArabicName { get; set; }
        public string DepartmentCode { get; set; }
        public string positionCode { get; set; }
        public string Description { get; set; }
    }

    /// <summary>The page of position tasks the screen's list asks for.</summary>
    public partial class PositionTaskSerch
    {
        public PagingRequest PagingRequest { get; set; }
    }
}
