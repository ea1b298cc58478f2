namespace Models.WorkFlow
{
    /// <summary>A group overtime row's RequestTypeCode: 1 an employee of the hotel (2 is a casual post)
    /// (CommonHelper.GetEmployeeOverTimeRequestType, OverTimeSymphonyRequestSignatureController.HotelRequestTypeCode).</summary>
    public enum OverTimeSymphoneyType : byte
    {
        Employee = 1
    }
}
