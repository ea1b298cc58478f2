namespace Models.Common
{
    /// <summary>
    /// The fields of the mail sent when an orientation is added, filled into its template.
    /// </summary>
    public class OrientationFields
    {
        public string Orientation_Name { get; set; }

        public string Orientation_ArabicName { get; set; }
    }
}
