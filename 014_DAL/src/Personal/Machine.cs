using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Personal
{
    /// <summary>
    /// One time clock: its network address, the device codes that mean In and Out (comma lists) and
    /// its communication password.
    /// </summary>
    [Table("Machines")]
    public class Machine
    {
        [Key]
        public int MachineCode { get; set; }
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public string In { get; set; }
        public string Out { get; set; }
        public string Password { get; set; }
    }
}
