namespace Models.Base
{
    /// <summary>Privilege codes checked by number by the compensation final signature screen.</summary>
    public enum Permissions
    {
        CompensationRequestFinalSignatureIndex = 36211,
        CompensationRequestFinalSignatureAdd = 36212,
        CompensationRequestFinalSignatureEdit = 36213
    }
}
