using System.ComponentModel.DataAnnotations;

namespace Models.Meeting
{
    /// <summary>A type of meeting, as the meeting service keeps it.</summary>
    public class TypeModel
    {
        public int? TypeCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }
    }
}
