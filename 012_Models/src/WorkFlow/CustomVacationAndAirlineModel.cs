namespace Models.WorkFlow
{
    /// <summary>Custom Vacation And Airline Model, as the workflow web API takes and returns it.</summary>
    public partial class CustomVacationAndAirlineModel
    {
    }
}
