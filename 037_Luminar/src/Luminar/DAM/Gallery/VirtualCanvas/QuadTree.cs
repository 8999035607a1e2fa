/*
 * Builds a region quadtree over a fixed area. Insert walks down from the root to the deepest node
 * whose rectangle wholly contains the item's rectangle. GetNodesInside walks down again,
 * collecting items that intersect the query and skipping subtrees whose area misses it. The root
 * is created lazily with the current Bounds, and setting Bounds throws the whole tree away, so all
 * items must be inserted again after Bounds changes. Items lying partly or wholly outside Bounds
 * stay in the root's own list and are still found.
 */
using System.Collections.Generic;
using System.Windows;

namespace Luminar.DAM.Gallery.VirtualCanvas
{
    /// <summary>
    /// Index of items by their rectangles inside Bounds, so the canvas finds the items that meet
    /// the visible area without walking all of them. Each quadrant splits in four once it holds
    /// more than MaxItems items; an item that straddles quadrants stays in the parent.
    /// </summary>
    public class QuadTree<T>
    {
        /// <summary>
        /// A leaf splits on its 17th item. A node that has split never splits again, so items that
        /// straddle its quadrants can push its own list past this number.
        /// </summary>
        private const int MaxItems = 16;
        /// <summary>
        /// Splitting stops at depth 12, where a node's side is 1/4096 of the root's, so many items
        /// crowded into one tiny spot stay in one list instead of recursing further.
        /// </summary>
        private const int MaxDepth = 12;

        private Node _root;
        private Rect _bounds;

        public Rect Bounds
        {
            get => _bounds;
            set
            {
                _bounds = value;
                // Dropping the root discards every item; this is the only way to empty the tree.
                _root = null;
            }
        }

        public void Insert(T item, Rect bounds)
        {
            if (_root == null)
            {
                _root = new Node(_bounds, 0);
            }
            _root.Insert(item, bounds);
        }

        /// <summary>
        /// The items whose rectangles intersect the given one.
        /// </summary>
        public IEnumerable<T> GetNodesInside(Rect bounds)
        {
            var result = new List<T>();
            // An empty tree gives an empty list, not null, and an item inserted twice comes back
            // twice.
            _root?.Collect(bounds, result);
            return result;
        }

        private class Node
        {
            private readonly Rect _bounds;
            private readonly int _depth;
            private readonly List<KeyValuePair<T, Rect>> _items = new List<KeyValuePair<T, Rect>>();
            private Node[] _children;

            public Node(Rect bounds, int depth)
            {
                _bounds = bounds;
                _depth = depth;
            }

            public void Insert(T item, Rect bounds)
            {
                // FindChild runs only after a split, and it picks a child only if that child holds
                // the whole rectangle. With Bounds 0,0,1000,1000, an item at x 490 with width 20
                // spans the 500 line, so it stays in this node.
                var child = _children == null ? null : FindChild(bounds);
                if (child != null)
                {
                    child.Insert(item, bounds);
                    return;
                }
                _items.Add(new KeyValuePair<T, Rect>(item, bounds));
                if (_children == null && _items.Count > MaxItems && _depth < MaxDepth)
                {
                    Split();
                }
            }

            public void Collect(Rect bounds, List<T> result)
            {
                foreach (var pair in _items)
                {
                    if (pair.Value.IntersectsWith(bounds))
                    {
                        result.Add(pair.Key);
                    }
                }
                if (_children == null)
                {
                    return;
                }
                foreach (var child in _children)
                {
                    // A child whose area does not meet the query is skipped along with all its
                    // descendants, which is what saves walking every item.
                    if (child._bounds.IntersectsWith(bounds))
                    {
                        child.Collect(bounds, result);
                    }
                }
            }

            private Node FindChild(Rect bounds)
            {
                foreach (var child in _children)
                {
                    if (child._bounds.Contains(bounds))
                    {
                        return child;
                    }
                }
                return null;
            }

            private void Split()
            {
                var w = _bounds.Width / 2;
                var h = _bounds.Height / 2;
                _children = new[]
                {
                    new Node(new Rect(_bounds.X, _bounds.Y, w, h), _depth + 1),
                    new Node(new Rect(_bounds.X + w, _bounds.Y, w, h), _depth + 1),
                    new Node(new Rect(_bounds.X, _bounds.Y + h, w, h), _depth + 1),
                    new Node(new Rect(_bounds.X + w, _bounds.Y + h, w, h), _depth + 1)
                };
                // The items are copied and the list cleared first because Insert adds to _items;
                // reinserting straight from the list would change it while it is being iterated.
                var items = _items.ToArray();
                _items.Clear();
                foreach (var pair in items)
                {
                    // Now that _children is set, Insert moves each item into a child when one
                    // contains it, and a child that receives more than 16 items may split in turn.
                    Insert(pair.Key, pair.Value);
                }
            }
        }
    }
}
