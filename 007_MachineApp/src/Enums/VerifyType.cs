/*
 * Gives verification methods fixed codes with gaps; a number such as 3 has no named member.
 */
namespace MachineApp.Enums
{
    public enum VerifyType
    {
        PasswordVerification = 0,
        CardVerification = 2,
        FingerprintVerification = 1,
        FaceOnly = 15,
        OnlyCard = 4,
    }
}
