namespace Models.Common
{
    /// <summary>
    /// An action of a controller that a privilege opens (table SecurityPrivilegeActions).
    /// </summary>
    public class SecurityPrivilegeActionModel
    {
        public int ID { get; set; }

        public string AreaName { get; set; }

        public string ControllerName { get; set; }

        public string ActionName { get; set; }

        public int ActionType { get; set; }

        public string HTTPMethod { get; set; }

        public int SecurityPrivilegeID { get; set; }
    }
}
