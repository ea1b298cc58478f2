namespace ERPWeb
{
    /// <summary>Keys of one form button given to ConstantVariables.GenerateFormActionButtons.</summary>
    public enum ActionsButtonKeys
    {
        ButtonAction,
        ActionBtn,
        BackUrl,
        FileName,
        FormId,
        GridId,
        IsExtraValidationValid,
        TooltipText,
        WindowId
    }
}
