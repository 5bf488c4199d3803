/*
 * Builds a two-way map of item combination recipes from the master combine data, recording for
 * each item the materials it needs with their amounts and the items that use it as a material. The
 * constructor queues the parse on a worker thread, so isInitialized stays false until it finishes
 * and lookups made before then find nothing. Lookups for unknown item ids return new empty
 * collections instead of failing.
 */
using System.Collections.Generic;
using Saga.Threading;

namespace Saga
{
    public class CombineTree
    {
        /// <summary>
        /// One entry per item id: children maps a material id to its amount, and parents lists the
        /// items that use this item as a material.
        /// </summary>
        private class CombineNode
        {
            public int root;
            public List<int> parents = new List<int>();
            public Dictionary<int, int> children = new Dictionary<int, int>();
        }

        private class CombineRequest : WorkRequest
        {
            CombineTree tree;

            public CombineRequest(CombineTree _tree)
            {
                tree = _tree;
            }

            public override void Execute()
            {
                tree.ParseWithSetup();
            }
        }

        public const int TSV_ROOT = 0;
        public const int TSV_CHILD = 1;
        public const int TSV_AMOUNT = 2;
        public const int TSV_COUNT = 3;

        public bool isInitialized { get; private set; }

        private Dictionary<int, CombineNode> nodes = new Dictionary<int, CombineNode>();

        public CombineTree()
        {
            isInitialized = false;
            // Parsing runs later on the worker thread, not inside the constructor, so callers
            // should check isInitialized before relying on lookups.
            WorkerThread.Instance.PushRequest(new CombineRequest(this));
        }

        /// <summary>
        /// Each recipe material adds a downward edge from the result to the material and an upward
        /// edge back, so both directions are filled in one pass; isInitialized is set only after
        /// every entry is processed.
        /// </summary>
        private void ParseWithSetup()
        {
            List<CombineData> datas = GameManager.Instance.master.CombineMaster.Data.combineDatas;

            for (int i = 0; i < datas.Count; i++)
            {
                int root = datas[i].itemId;

                for (int j = 0; j < datas[i].materials.Count; j++)
                {
                    int child = datas[i].materials[j].itemId;
                    int amount = datas[i].materials[j].amount;
                    AddRootNode(root, child, amount);
                    AddParentNode(child, root);
                }
            }

            isInitialized = true;
        }

        private void AddRootNode(int root, int child, int amount)
        {
            CombineNode combineNode;

            if (!nodes.TryGetValue(root, out combineNode))
            {
                combineNode = new CombineNode { root = root };
                nodes.Add(root, combineNode);
            }

            // If a result lists the same material more than once, in one entry or across several,
            // the first amount seen is kept and later ones are ignored.
            if (!combineNode.children.ContainsKey(child))
            {
                combineNode.children.Add(child, amount);
            }
        }

        private void AddParentNode(int child, int parent)
        {
            CombineNode combineNode;

            if (!nodes.TryGetValue(child, out combineNode))
            {
                combineNode = new CombineNode { root = child };
                nodes.Add(child, combineNode);
            }

            // Keeps each parent only once, even when several recipes link the same pair.
            if (!combineNode.parents.Contains(parent))
            {
                combineNode.parents.Add(parent);
            }
        }

        private string[] SplitCombineRow(string _itemCombineRow)
        {
            return _itemCombineRow.Split('\t');
        }

        public Dictionary<int, int> GetChildren(int _itemId)
        {
            if (nodes.ContainsKey(_itemId) == true)
            {
                // Returns the stored dictionary itself, so any change a caller makes alters the
                // tree.
                return nodes[_itemId].children;
            }

            return new Dictionary<int, int>();
        }

        /// <summary>
        /// Amounts are per direct recipe, not multiplied down the chain: if A needs B×2 and B needs
        /// C×3, the result for [A] is {B:2, C:3}, not C:6. When a material appears under more than
        /// one parent, the first amount met wins.
        /// </summary>
        public Dictionary<int, int> GetChildrenRecursive(List<int> _itemIds)
        {
            Dictionary<int, int> results = new Dictionary<int, int>();

            foreach (int itemId in _itemIds)
            {
                if(nodes.ContainsKey(itemId) == false)
                {
                    continue;
                }

                foreach (KeyValuePair<int, int> pair in GetChildren(itemId))
                {
                    if (results.ContainsKey(pair.Key) == true)
                    {
                        continue;
                    }

                    results.Add(pair.Key, pair.Value);
                }

                // Recurses on every key gathered so far, including children of earlier items in
                // the list, so each new level is expanded before moving to the next item.
                Dictionary<int, int> subResults = GetChildrenRecursive(new List<int>(results.Keys));
                foreach (KeyValuePair<int, int> pair in subResults)
                {
                    if (results.ContainsKey(pair.Key) == true)
                    {
                        continue;
                    }

                    results.Add(pair.Key, pair.Value);
                }
            }

            return results;
        }

        /// <summary>
        /// Unknown ids give false, because GetChildren returns an empty dictionary for them.
        /// </summary>
        public bool HasChildren(int _itemId)
        {
            if(GetChildren(_itemId).Count == 0)
            {
                return false;
            }

            return true;
        }

        public List<int> GetParents(int _itemId)
        {
            if (nodes.ContainsKey(_itemId) == true)
            {
                // Returns the stored list itself, so any change a caller makes alters the tree.
                return nodes[_itemId].parents;
            }

            return new List<int>();
        }

        public bool HasParents(int _itemId)
        {
            if (GetParents(_itemId).Count == 0)
            {
                return false;
            }

            return true;
        }
    }

}
