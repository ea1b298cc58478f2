/*
 * One grid row for a machine: number, group code, IP address, port and status text.
 */
namespace MachineApp.Models
{
    public class TransferMachineDataGridModel
    {
        public int MachineNo { get; set; }
        public int GroupCode { get; set; }
        public string IPAddress { get; set; }
        public int PortNo { get; set; }
        public string Status { get; set; }
    }
}
