namespace Models.WorkFlow
{
    /// <summary>How a request goes on: along its track's user types relative to its employee (Notification), or to the holder of a user type chosen by the sender.</summary>
    public enum RoutingType
    {
        Notification = 1,
        UserType = 2
    }
}
