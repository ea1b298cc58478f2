namespace Models.Common
{
    /// <summary>
    /// The privilege that opens a web API end point (table SecurityPrivilegeEndPointsDetails).
    /// </summary>
    public class SecurityPrivilegeEndPointsDetailsModel
    {
        public int Id { get; set; }

        public int SecurityPrivilegeEndPointId { get; set; }

        public int SecurityPrivilegeId { get; set; }
    }
}
