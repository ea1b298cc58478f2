/*
 * Holds one punch record being transferred, with the date in a backing field and the time as text.
 * CHECKTIMEText combines them the same way as in TimeCheckInOutPureDataModel, while
 * FormattedMyDate shows the stored date with its own time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MachineApp.Models
{
    public class TimePureDataTransferModel
    {
        public int EmployeeCode { get; set; }
        public string MachineNumber { get; set; }

        private DateTime? _MyDate;
        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime? MyDate
        {
            get => _MyDate;
            set => _MyDate = value;
        }

        /// <summary>
        /// Keeps MyDate's own time-of-day, unlike CHECKTIMEText, which uses only the date part;
        /// null when MyDate is null.
        /// </summary>
        public string FormattedMyDate => MyDate?.ToString("yyyy-MM-dd HH:mm:ss");


        public string MyTime { get; set; }

        public string InOut { get; set; }


        public DateTime MDT
        {
            get
            {
                // The current UTC time truncated to whole seconds, recomputed on every read.
                return DateTime.Parse(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// Returns null unless MyDate is set and MyTime parses as a TimeSpan; "17:45" on a given
        /// day gives that day at "17:45:00".
        /// </summary>
        public string CHECKTIMEText
        {
            get
            {
                if (MyDate.HasValue && !string.IsNullOrWhiteSpace(MyTime))
                {
                    if (TimeSpan.TryParse(MyTime, out var timeOfDay))
                    {
                        var combinedDateTime = MyDate.Value.Date + timeOfDay;
                        return combinedDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }

                return null;
            }
        }
    }
}
