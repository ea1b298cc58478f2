/*
 * Holds one machine's connection settings: number, IP and port, in/out values, optional password,
 * direction and active flag.
 */
namespace MachineApp.Models
{
    public class MachineData
    {
        public int? MachineDataCode { get; set; }
        public int MachineNo { get; set; }
        public string IPAddress { get; set; }
        public int PortNo { get; set; }
        public string InVal { get; set; }
        public string OutVal { get; set; }
        public bool HavePassword { get; set; }
        public string Password { get; set; }
        public int? MachinDirection { get; set; }
        public bool IsActive { get; set; }
    }
}
