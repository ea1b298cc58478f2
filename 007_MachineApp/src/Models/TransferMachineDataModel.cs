/*
 * Holds the connection and sync state shown for the source and destination databases. The two
 * status texts are computed from their boolean flags rather than stored, and the row counts and
 * last sync time are plain settable values.
 */
using System;

namespace MachineApp.Models
{
    public class TransferMachineDataModel
    {
        /// <summary>
        /// True reads as "Connected" and false as "Disconnected"; StatusSource maps
        /// IsDeviceConnectedSource the same way.
        /// </summary>
        public string Status => IsDeviceConnected ? "Connected" : "Disconnected";
        public bool IsDeviceConnected { get; set; }
        public string StatusSource => IsDeviceConnectedSource ? "Connected" : "Disconnected";
        public bool IsDeviceConnectedSource { get; set; }
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public DateTime LastSync { get; set; }
        public string StatusText { get; set; }
        public int TotalTransaction { get; set; }
        public int RowsCount { get; set; }
        public int NewAddRow { get; set; }
        /// <summary>
        /// Fixed caption text; it has no setter.
        /// </summary>
        public string SyncNowText => "Sync now";

        public string ServerNameSource { get; set; }
        public string DatabaseNameSource { get; set; }
      
        public string StatusTextSource { get; set; }
    }
}
