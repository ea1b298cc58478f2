namespace MachineApp.Models
{
    /// <summary>
    /// The status part of the access-control service's reply; the program reads none of its fields.
    /// </summary>
    public class Response
    {
    }
}
