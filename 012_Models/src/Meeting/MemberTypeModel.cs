using System.ComponentModel.DataAnnotations;

namespace Models.Meeting
{
    /// <summary>A type of meeting member, as the meeting service keeps it.</summary>
    public class MemberTypeModel
    {
        public int? MemberTypeCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }
    }
}
