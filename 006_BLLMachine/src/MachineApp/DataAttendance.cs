/*
 * Holds a paged response: count, next and previous strings, message, code, and a list of
 * BioTImeTruncation punch records.
 */
using System.Collections.Generic;

namespace BLL.Machine.MachineApp
{
    public class DataAttendance
    {
        public int count { get; set; }
        public string next { get; set; }
        public string previous { get; set; }

        public string msg { get; set; }

        public int code { get; set; }
        public IList<BioTImeTruncation> data { get; set; }

    }
}
