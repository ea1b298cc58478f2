namespace Models.Base
{
    /// <summary>
    /// Privilege codes the penalty request screens check (each number is the privilege's code in the security tables).
    /// Nothing else names these codes.
    /// </summary>
    public enum SystemPermissions
    {
        SelectedWorkFlow = 38001,
        ViewWorkFlowPenaltyRequestSignature = 38002,
        AddWorkFlowPenaltyRequestSignature = 38003,
        UpdateWorkFlowPenaltyRequestiSgnature = 38004,
        UpdateWorkFlowPenaltyRequestiSgnatureDiscount = 38005,
        UpdatePenaltyIndexCode = 38006
    }
}
