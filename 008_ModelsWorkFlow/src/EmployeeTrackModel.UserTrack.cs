namespace Models.WorkFlow
{
    public partial class EmployeeTrackModel
    {
        /// <summary>The user whose requests of the request type go through the track (a user's track, as the store request's).</summary>
        public int? UserId { get; set; }
        /// <summary>The user's security group, shown on the user track screen (not stored).</summary>
        public int? GroupId { get; set; }
    }
}
