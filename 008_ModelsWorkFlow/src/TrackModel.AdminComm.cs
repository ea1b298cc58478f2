using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.WorkFlow
{
    /// <summary>
    /// The administrative communications' use of a track (table AC_Track): the user types an incoming transaction passes, in
    /// order (AC_TrackDetail).
    /// </summary>
    public partial class TrackModel
    {
        public int? TrackCode { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
        public List<TrackDetailModel> AC_TrackDetail { get; set; } = new List<TrackDetailModel>();
    }

    /// <summary>A step of an administrative communications track (table AC_TrackDetail): the user type that takes the transaction.</summary>
    public partial class TrackDetailModel
    {
        public int? TrackDetailCode { get; set; }
        public int? TrackCode { get; set; }
        public int UserTypeCode { get; set; }
    }
}
