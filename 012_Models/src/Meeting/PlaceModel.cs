using System.ComponentModel.DataAnnotations;

namespace Models.Meeting
{
    /// <summary>A place where meetings are held, as the meeting service keeps it.</summary>
    public class PlaceModel
    {
        public int? PlaceCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }
    }
}
