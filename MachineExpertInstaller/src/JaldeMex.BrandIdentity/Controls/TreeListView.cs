using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JaldeMex.BrandIdentity.Controls
{
    /// <summary>
    /// A list that shows a tree of ITreeListViewModel nodes as indented rows (one ListNode per
    /// node, depth first). The selected row's ListNode is passed to SelectionChangedCommand.
    /// </summary>
    public class TreeListView : ListBox
    {
        public static readonly DependencyProperty NodesProperty = DependencyProperty.Register(
            nameof(Nodes), typeof(IEnumerable), typeof(TreeListView),
            new PropertyMetadata(null, (d, e) => ((TreeListView)d).OnNodesChanged(e)));

        public static readonly DependencyProperty SelectionChangedCommandProperty = DependencyProperty.Register(
            nameof(SelectionChangedCommand), typeof(ICommand), typeof(TreeListView));

        private readonly ObservableCollection<ListNode> _rows = new ObservableCollection<ListNode>();

        public TreeListView()
        {
            ItemsSource = _rows;
            SelectionChanged += (s, e) =>
            {
                if (SelectedItem is ListNode listNode && SelectionChangedCommand?.CanExecute(listNode) == true)
                {
                    SelectionChangedCommand.Execute(listNode);
                }
            };
        }

        public IEnumerable Nodes
        {
            get => (IEnumerable)GetValue(NodesProperty);
            set => SetValue(NodesProperty, value);
        }

        public ICommand SelectionChangedCommand
        {
            get => (ICommand)GetValue(SelectionChangedCommandProperty);
            set => SetValue(SelectionChangedCommandProperty, value);
        }

        private void OnNodesChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged oldNodes)
            {
                oldNodes.CollectionChanged -= Nodes_CollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newNodes)
            {
                newNodes.CollectionChanged += Nodes_CollectionChanged;
            }

            Refresh();
        }

        private void Nodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            _rows.Clear();
            if (Nodes == null)
            {
                return;
            }

            foreach (var node in Nodes)
            {
                if (node is ITreeListViewModel treeNode)
                {
                    AddRows(treeNode, 0);
                }
            }
        }

        private void AddRows(ITreeListViewModel node, int level)
        {
            _rows.Add(new ListNode(node, level));
            if (node.Children == null)
            {
                return;
            }

            foreach (var child in node.Children)
            {
                AddRows(child, level + 1);
            }
        }
    }
}
