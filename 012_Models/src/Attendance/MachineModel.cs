namespace Models.Attendance
{
    /// <summary>An attendance (fingerprint) machine (PARTIAL: the machine screen adds its fields).</summary>
    public partial class MachineModel
    {
    }
}
