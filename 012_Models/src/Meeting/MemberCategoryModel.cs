using System.ComponentModel.DataAnnotations;

namespace Models.Meeting
{
    /// <summary>A category of meeting members, as the meeting service keeps it.</summary>
    public class MemberCategoryModel
    {
        public int? MemberCategoryCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }
    }
}
