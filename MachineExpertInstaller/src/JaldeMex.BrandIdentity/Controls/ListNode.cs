using System.Windows;

namespace JaldeMex.BrandIdentity.Controls
{
    /// <summary>
    /// One row of a TreeListView: the node it shows and how deep that node lies in the tree.
    /// </summary>
    public class ListNode
    {
        private const double IndentPerLevel = 16;

        public ListNode(ITreeListViewModel associatedNode, int level)
        {
            AssociatedNode = associatedNode;
            Level = level;
        }

        public ITreeListViewModel AssociatedNode { get; }

        public int Level { get; }

        public Thickness Indent => new Thickness(Level * IndentPerLevel, 0, 0, 0);
    }
}
