namespace Models.WorkFlow
{
    /// <summary>Finger Print Out Project Model, as the workflow web API takes and returns it.</summary>
    public partial class FingerPrintOutProjectModel
    {
        /// <summary>The check-in checked out of.</summary>
        public int? Id { get; set; }
        /// <summary>Time of the check-out.</summary>
        public System.DateTime? CheckDateTime { get; set; }
    }
}
