namespace Models.Personal
{
    /// <summary>The vacation collect codes (VacationType.VacationCollectCode): annual, day off, holiday, other.</summary>
    public enum VacationTypeEnum
    {
        Annual = 1,
        DayOff = 2,
        Holiday = 3,
        Other = 4
    }
}
