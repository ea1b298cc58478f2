namespace SSTArchitectureBase.Paging
{
    public class SortObject
    {
        public string ColumnName { get; set; }
        public SortDirection SortDirection { get; set; }
    }
}
