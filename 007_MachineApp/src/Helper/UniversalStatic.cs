using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace MachineApp.Helper
{
    public static class UniversalStatic
    {
        /// <summary>
        /// True for a dotted IPv4 address such as 192.168.1.201.
        /// </summary>
        public static bool ValidateIP(string addr)
        {
            IPAddress ipAddress;
            return !string.IsNullOrEmpty(addr) && addr.Split('.').Length == 4
                && IPAddress.TryParse(addr, out ipAddress) && ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
        }

        /// <summary>
        /// True when the address answers a ping within a second.
        /// </summary>
        public static bool PingTheDevice(string ipAdd)
        {
            try
            {
                using (Ping pingSender = new Ping())
                {
                    return pingSender.Send(ipAdd, 1000).Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
        }

        /// <summary>
        /// Fixes the rows of a grid of device records: none added, deleted or resized; whole rows selected.
        /// </summary>
        public static void ChangeGridProperties(DataGridView dgvAllData)
        {
            dgvAllData.AllowUserToAddRows = false;
            dgvAllData.AllowUserToDeleteRows = false;
            dgvAllData.AllowUserToResizeRows = false;
            dgvAllData.RowHeadersVisible = false;
            dgvAllData.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }
    }
}
