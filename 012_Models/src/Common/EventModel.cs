using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// An event (meeting, occasion) on the calendar, with the employees invited to it.
    /// </summary>
    public class EventModel
    {
        public int? EventCode { get; set; }

        [Required]
        public string Title { get; set; }

        public string Description { get; set; }

        [Required]
        public DateTime Start { get; set; }

        [Required]
        public DateTime End { get; set; }

        public DateTime StartWithTime { get; set; }

        public DateTime EndWithTime { get; set; }

        public bool IsAllDay { get; set; }

        public bool SendEmail { get; set; }

        public bool SendBCC { get; set; }

        public int CreatedBy { get; set; }

        public string CreatorName { get; set; }

        public DateTime CreationDate { get; set; }

        public string CreationDateHijri { get; set; }

        public int? ModifiedBy { get; set; }

        public DateTime? ModificationDate { get; set; }

        public string ModificationDateHijri { get; set; }

        public List<EventEmployeeModel> EventEmployees { get; set; } = new List<EventEmployeeModel>();
    }
}
