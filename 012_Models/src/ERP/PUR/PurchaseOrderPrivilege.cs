using Models.Base;

namespace Models.ERP.PUR
{
    /// <summary>The purchase order screen's privileges, by the codes of Models.Base.PurchasePrivileges (one code, one privilege).</summary>
    public enum PurchaseOrderPrivilege
    {
        View = PurchasePrivileges.PurchasesOrderView,
        Add = PurchasePrivileges.PurchasesOrderAdd,
        Edit = PurchasePrivileges.PurchasesOrderEdit,
        Delete = PurchasePrivileges.PurchasesOrderDelete,
        Approve = PurchasePrivileges.PurchasesOrderSave,
        DirectPurchasesOrderAdd = PurchasePrivileges.PurchasesOrderDirectAdd,
        DirectPurchasesOrderEdit = PurchasePrivileges.PurchasesOrderDirectEdit,
        DirectPurchasesOrderApprove = PurchasePrivileges.PurchasesOrderDirectSave
    }
}
