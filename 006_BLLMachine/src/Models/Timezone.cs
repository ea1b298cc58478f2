namespace MachineApp.Models
{
    /// <summary>
    /// The time-zone part of an access-control event; the program reads none of its fields.
    /// </summary>
    public class Timezone
    {
    }
}
