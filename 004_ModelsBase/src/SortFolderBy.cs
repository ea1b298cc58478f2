namespace Models.Base
{
    /// <summary>How a tree view's nodes are sorted (the sortFoldersBy value the tree screens send).</summary>
    public enum SortFolderBy
    {
        AscendingOrder = 1,
        DescendingOrder = 2,
        ByModificationDateAscending = 3,
        ByModificationDateDescending = 4
    }
}
