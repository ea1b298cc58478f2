/*
 * Holds a username and password as two settable string properties.
 */
namespace BLL.Machine.MachineApp
{
    public class BioTImeLogin
    {
        public string Username { set; get; }
        public string Password { set; get; }
    }
}
