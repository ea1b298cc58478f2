// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): the tree view's item classes, holding only the
// members the files set and read (the tree view's HTML helper is not part of the stand-in).
using System.Collections.Generic;

namespace Kendo.Mvc.UI
{
    /// <summary>A node of a tree view bound from a list of models.</summary>
    public class TreeViewItemModel
    {
        public TreeViewItemModel()
        {
            Items = new List<TreeViewItemModel>();
        }

        public string Id { get; set; }

        public string Text { get; set; }

        public string ImageUrl { get; set; }

        public bool Expanded { get; set; }

        public List<TreeViewItemModel> Items { get; set; }
    }

    /// <summary>A node of a tree view declared item by item.</summary>
    public class TreeViewItem
    {
        public TreeViewItem()
        {
            Items = new List<TreeViewItem>();
        }

        public string Id { get; set; }

        public IList<TreeViewItem> Items { get; private set; }
    }
}
