/*
 * Names two clear targets with fixed numeric codes that do not follow declaration order.
 */
namespace MachineApp.Enums
{
    public enum ClearFlag
    {
        UserData = 5,
        FingerPrintTemplate = 2,
    }
}
