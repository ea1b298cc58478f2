namespace Models.WorkFlow
{
    /// <summary>Menu codes of the workflow module's screens that the basic-data area opens.</summary>
    public enum WorkFlowMenuIdsEnum
    {
        AddOrgStructureMenuId = 27301,
        ManageGuestMenuId = 27302
    }
}
