namespace Models.Common
{
    /// <summary>
    /// An end point of a web API (table SecurityPrivilegeEndPoints).
    /// </summary>
    public class SecurityPrivilegeEndPointsModel
    {
        public int Id { get; set; }

        public string AreaName { get; set; }

        public string ControllerName { get; set; }

        public string ActionName { get; set; }

        public string HTTPMethod { get; set; }
    }
}
