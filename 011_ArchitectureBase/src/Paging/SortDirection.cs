namespace SSTArchitectureBase.Paging
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
