namespace Models.Common
{
    /// <summary>A data source that a field's drop-down can be filled from.</summary>
    public class FieldsDataSourceModel
    {
        public int FieldsDataSourceCode { get; set; }
        public string Name { get; set; }
    }
}
