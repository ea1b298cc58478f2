using System;

namespace Models.Base
{
    /// <summary>
    /// One node of a tree view (organization structure, stores, item groups, accounts, courses): the node's own
    /// id, its parent's, its text and dates, and the state the tree draws it in.
    /// </summary>
    public class TreeViewFolderModel
    {
        public int? id { get; set; }
        public int? ParentID { get; set; }
        public string ParentCode { get; set; }
        public string FolderName { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public bool hasChildren { get; set; }
        public string imageUrl { get; set; }
        public bool expanded { get; set; }
        public bool isChecked { get; set; }
    }
}
