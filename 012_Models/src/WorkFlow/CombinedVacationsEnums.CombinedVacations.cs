namespace Models.WorkFlow
{
    /// <summary>Where the vacation balances come from (setting WFVacationBalanceSource: 1 the transactions, 2 the balances).</summary>
    public enum VacationCalcSource
    {
        CalculateVacationDue = 1,
        VacationBalances = 2
    }

    /// <summary>The step a request's first notice points at.</summary>
    public enum AssignDirectProcedureStep
    {
        FirstSignature = 1
    }

    /// <summary>Actions granted apart from the screens' privileges.</summary>
    public enum ActionAuthorization
    {
        CreateRequestOutOfAcceptableRequestDate = 11901
    }
}

namespace Models.WorkFlow
{
    /// <summary>A signer's reply (a signature's Approved): the values of RequestSignatureReply, and 3 an inverse reply (a discount).</summary>
    public enum RecordSignatures : byte
    {
        Pending = 0,
        Approve = 1,
        NotApprove = 2,
        Discount = 3
    }

    /// <summary>A signature's Turn as the combined vacation signature screen names it: 1 signed, 2 a later step (0 the signer's turn).</summary>
    public enum Lookups
    {
        Yes = 1,
        No = 2
    }

    /// <summary>The vacation kinds (VacationCollectCode) the balances are read by; 8 the other vacations.</summary>
    public enum LookupCodes
    {
        Annual = 1,
        DayOff = 2,
        Holiday = 3,
        Other = 8
    }

    /// <summary>A vacation request's MainType: 0 filed by the employee, 1 a cancel request.</summary>
    public enum VacationPostingSources
    {
        ByEmployee = 0,
        Cancel = 1
    }

    /// <summary>The WFVacationBalanceSource setting as the signature screen names it (the values of VacationCalcSource).</summary>
    public enum VacationBalanceSource
    {
        VacationDue = VacationCalcSource.CalculateVacationDue,
        VacationLeaveTransaction = VacationCalcSource.VacationBalances
    }

    /// <summary>The employee a user-type lookup starts from (none: the user's own employee is looked up by the user).</summary>
    public enum Employees
    {
        Employee = 0
    }

    /// <summary>The screens (privileges) and request types the combined vacation signature screen checks.</summary>
    public enum Menus
    {
        VacationRequestSignature = 3152,
        DisclaimerRequest = Models.Base.RequestType.DisclaimerRequest
    }
}

namespace Models.Base
{
    /// <summary>A signer's reply, as Models.WorkFlow.RecordSignatures.</summary>
    public enum RecordSignatures : byte
    {
        Pending = 0,
        Approve = 1,
        NotApprove = 2,
        Discount = 3
    }
}
