namespace Models.WorkFlow
{
    public partial class EmployeeTrackModel
    {
        /// <summary>The employee of the track row, under the name the employee track screens give it (the same value as EmployeeCode).</summary>
        public int? EmployeeId
        {
            get { return EmployeeCode; }
            set { EmployeeCode = value ?? 0; }
        }
    }
}
