/*
 * Describes event rows returned by a device-management service. Each row has server and device
 * times, an index, and nested user, group, device, event-type and timezone objects.
 * EventCollection wraps the list of rows, and Application pairs that list with a Response. All
 * identifiers are kept as strings, and property names keep their lowercase, underscored spelling,
 * which name-based serialization binds to.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MachineApp.Models
{
    public class SupremaincMachineDataModel
    {
        public string id { get; set; }
        public DateTime server_datetime { get; set; }
        public DateTime datetime { get; set; }
        public string index { get; set; }

        public string user_id_name { get; set; }

        /// <summary>
        /// The user appears twice: as the plain user_id_name text and as this nested object, which
        /// holds the id and a photo flag.
        /// </summary>
        public User_id user_id { get; set; }

        public User_group_id user_group_id { get; set; }

        public Device_id device_id { get; set; }

        /// <summary>
        /// The event type carries only its code.
        /// </summary>
        public Event_type_id event_type_id { get; set; }
        public string tna_key { get; set; }
        public string is_dst { get; set; }
        public Timezone timezone { get; set; }
        public string user_update_by_device { get; set; }
        public string hint { get; set; }
    }

    public class User_id
    {
        public string user_id { get; set; }
        public string photo_exists { get; set; }
    }

    public class User_group_id
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Device_id
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Event_type_id
    {
        public string code { get; set; }
    }


    public class EventCollection
    {
        public IList<SupremaincMachineDataModel> rows { get; set; }
    }

    public class Application
    {
        public EventCollection EventCollection { get; set; }
        public Response Response { get; set; }
    }

}
