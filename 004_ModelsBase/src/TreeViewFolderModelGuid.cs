using System;

namespace Models.Base
{
    /// <summary>A node of a tree view whose nodes are keyed by Guid (the course and course plan outlines), in the names the tree reads.</summary>
    public class TreeViewFolderModelGuid
    {
        public Guid id { get; set; }
        public Guid? ParentCode { get; set; }
        public string FolderName { get; set; }
        public bool hasChildren { get; set; }
        public string imageUrl { get; set; }
        public bool expanded { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
