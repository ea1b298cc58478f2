/*
 * Lists six attendance states numbered 0 to 5 by position, so reordering them changes their
 * values.
 */
namespace MachineApp.Enums
{
    public enum InOutStatus
    {
        CheckIn,
        CheckOut,
        BreakOut,
        BreakIn,
        OverTimeIn,
        OverTimeOut,
    }
}
