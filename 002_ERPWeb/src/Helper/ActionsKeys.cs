namespace ERPWeb
{
    /// <summary>Keys of one row action given to ConstantVariables.GetActionButtonDropdown.</summary>
    public enum ActionsKeys
    {
        ActionType,
        LinkURL,
        GridID,
        GridName,
        CssClass,
        Iconic,
        ActionBtnTitle,
        CanRedirectWithoutSwal,
        CodernoCancl,
        ConditionLink,
        Conditions,
        CustemFun,
        CustemJsFunction,
        CustemLink,
        CustemPropertyID,
        CustemPropertyName,
        IfCanners,
        ItCanCancelstatus,
        PropertyValue
    }
}
