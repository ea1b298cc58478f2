using System;

namespace BLL.Machine.MachineApp
{

    /// <summary>
    /// One punch record from the attendance web API; property names match the JSON field names so
    /// they bind by name.
    /// </summary>
    public class BioTImeTruncation
    {
        /// <summary>  
        /// This Tran Id in API Machine  
        /// </summary>  

        public int id { get; set; }

        /// <summary>  
        /// This code Employee  
        /// </summary>  

        public string emp_code { get; set; }
        /// <summary>  
        /// First Name  
        /// </summary>  
        public string first_name { get; set; }
        /// <summary>  
        /// Last Name  
        /// </summary>  
        public string last_name { get; set; }
        /// <summary>  
        /// This Department in BioTime Web  
        /// </summary>  
        public string department { get; set; }

        /// <summary>  
        /// This Position in BioTime Web  
        /// </summary>  
        public string position { get; set; }
        /// <summary>  
        /// This time on machine  
        /// </summary>  
        public DateTime punch_time { get; set; }
        /// <summary>
        /// Punch state and verify type come as a raw value plus a display text; both are kept as
        /// sent.
        /// </summary>
        public string punch_state { get; set; }
        public string punch_state_display { get; set; }
        public int verify_type { get; set; }
        public string verify_type_display { get; set; }
        public string work_code { get; set; }
        public string gps_location { get; set; }
        public string area_alias { get; set; }
        /// <summary>
        /// Serial number of the terminal that recorded the punch.
        /// </summary>
        public string terminal_sn { get; set; }
        public int temperature { get; set; }
        public string terminal_alias { get; set; }

        public DateTime upload_time { get; set; }
    }
}
