using System.ComponentModel.DataAnnotations;

namespace Models.Meeting
{
    /// <summary>A topic discussed in meetings, as the meeting service keeps it.</summary>
    public class TopicModel
    {
        public int? TopicCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        /// <summary>The attached file's name; the file is kept in the branch's meeting folder under the topic's code.</summary>
        public string Attachment { get; set; }

        /// <summary>True when the topic is added from a meeting's screen (the reply sends the user back there).</summary>
        public bool IsFromMeeting { get; set; }
    }
}
