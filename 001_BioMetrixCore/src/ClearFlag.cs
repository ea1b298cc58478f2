/*
 * Gives two clear operations fixed integer codes.
 */
namespace BioMetrixCore
{
    public enum ClearFlag
    {
        UserData = 5,
        FingerPrintTemplate = 2
    }
}
