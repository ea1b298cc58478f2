namespace ERPWeb
{
    /// <summary>
    /// The kinds of row action that ConstantVariables.GetActionButtonDropdown renders. Numbered from 1, so a missing
    /// ActionType (default 0) matches none of them and is skipped.
    /// </summary>
    public enum ActionTypes
    {
        Details = 1,
        Edit,
        EditWithProperties,
        Delete,
        DeleteMessage,
        View,
        ViewProperties,
        PrintAction,
        FlagAction,
        MultiParamsFlagAction
    }
}
