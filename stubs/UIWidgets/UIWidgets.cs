// Stand-in for the UIWidgets asset's TreeView: a tree of TreeNode<TreeViewItem> flattened into DataSource by Refresh
// (expanded branches only); Select/Deselect by DataSource index keep SelectedNodes, and Select raises NodeSelected.
// Nothing is drawn: the host selects a node by index.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UIWidgets
{
    public class ObservableList<T> : List<T>
    {
        /// <summary>
        /// In this stub the argument is ignored and the list raises no change events, while
        /// UIWidgets' ObservableList reports changes to itself and to observed items.
        /// </summary>
        public ObservableList(bool observeItems = true) { }
    }

    public class TreeViewItem
    {
        public string Name;
        public TreeViewItem(string itemName) { Name = itemName; }
    }

    public class TreeNode<TItem>
    {
        public TItem Item;
        public ObservableList<TreeNode<TItem>> Nodes;
        public bool IsExpanded, IsVisible;

        public TreeNode(TItem nodeItem, ObservableList<TreeNode<TItem>> nodeNodes = null, bool nodeIsExpanded = false, bool nodeIsVisible = true)
        {
            Item = nodeItem;
            Nodes = nodeNodes;
            IsExpanded = nodeIsExpanded;
            IsVisible = nodeIsVisible;
        }
    }

    public class ListNode<TItem>
    {
        public TreeNode<TItem> Node;
        public int Depth;
    }

    [Serializable]
    public class TreeViewNodeEvent : UnityEvent<TreeNode<TreeViewItem>> { }

    public class TreeView : MonoBehaviour
    {
        [SerializeField] ScrollRect scrollRect;
        public TreeViewNodeEvent NodeSelected = new TreeViewNodeEvent();

        public ScrollRect ScrollRect { get { return scrollRect; } set { scrollRect = value; } }
        public ObservableList<TreeNode<TreeViewItem>> Nodes { get; set; }
        public ObservableList<ListNode<TreeViewItem>> DataSource { get; } = new ObservableList<ListNode<TreeViewItem>>();
        public List<TreeNode<TreeViewItem>> SelectedNodes { get; } = new List<TreeNode<TreeViewItem>>();

        public void Refresh()
        {
            DataSource.Clear();
            Flatten(Nodes, 0);
        }

        void Flatten(IList<TreeNode<TreeViewItem>> nodes, int depth)
        {
            if (nodes == null) return;
            foreach (var n in nodes)
            {
                if (!n.IsVisible) continue;
                DataSource.Add(new ListNode<TreeViewItem> { Node = n, Depth = depth });
                if (n.IsExpanded) Flatten(n.Nodes, depth + 1);
            }
        }

        // An index outside DataSource is ignored.
        public void Select(int index)
        {
            if (index < 0 || index >= DataSource.Count) return;
            var node = DataSource[index].Node;
            if (!SelectedNodes.Contains(node)) SelectedNodes.Add(node);
            NodeSelected.Invoke(node);
        }

        public void Deselect(int index)
        {
            if (index >= 0 && index < DataSource.Count) SelectedNodes.Remove(DataSource[index].Node);
        }
    }
}
