namespace Models.WorkFlow
{
    /// <summary>The requisition form screens' privileges (CheckAuthorization codes).</summary>
    public enum NavigationMenuItems
    {
        Wf_RequisitionFormRequestSignatureIndex = 52001,
        Wf_RequisitionFormRequestSignatureEdit = 52002,
        Wf_RequisitionFormRequestSignatureSave = 52003,
        Wf_RequisitionFormRequestSignaturesMarkAsPending = 52004,
        Wf_RequisitionFormRequestList = 52005
    }

    /// <summary>The employee code argument of GetEmployeeByUserType when the employee is found by his user.</summary>
    public enum EmployeeCodes
    {
        Employee = 52006
    }
}
