// Stand-in for SharePoint's navigation classes, written for this project. The quick launch is kept
// as a tree of <Node Id Title Url> elements of its web in the site's XML file.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Navigation
{
    public class SPNavigation
    {
        private readonly SPWeb _web;

        internal SPNavigation(SPWeb web)
        {
            _web = web;
        }

        public SPWeb Web { get { return _web; } }

        public SPNavigationNodeCollection QuickLaunch
        {
            get { return new SPNavigationNode(_web, new NodeData { Children = _web.Data.QuickLaunch }, null).Children; }
        }
    }

    public class SPNavigationNode
    {
        private SPWeb _web;
        private List<NodeData> _owner;
        internal NodeData Data;

        public SPNavigationNode(string title, string url)
        {
            Data = new NodeData { Title = title, Url = url };
        }

        internal SPNavigationNode(SPWeb web, NodeData data, List<NodeData> owner)
        {
            _web = web;
            Data = data;
            _owner = owner;
        }

        public string Title
        {
            get { return Data.Title; }
            set { Data.Title = value; }
        }

        public string Url
        {
            get { return Data.Url; }
            set { Data.Url = value; }
        }

        public SPNavigationNodeCollection Children { get { return new SPNavigationNodeCollection(_web, this); } }

        public void Update()
        {
            _web.Update();
        }

        public void Delete()
        {
            _owner.Remove(Data);
            _web.Update();
        }

        internal void Attach(SPWeb web, List<NodeData> owner)
        {
            _web = web;
            _owner = owner;
        }
    }

    public class SPNavigationNodeCollection : IEnumerable<SPNavigationNode>
    {
        private readonly SPWeb _web;
        private readonly SPNavigationNode _parent;

        internal SPNavigationNodeCollection(SPWeb web, SPNavigationNode parent)
        {
            _web = web;
            _parent = parent;
        }

        public SPNavigationNode Parent { get { return _parent; } }

        public SPNavigationNode AddAsLast(SPNavigationNode node)
        {
            node.Data.Id = NextId(_web.Data.QuickLaunch) + 1;
            _parent.Data.Children.Add(node.Data);
            node.Attach(_web, _parent.Data.Children);
            _web.Update();
            return node;
        }

        private static int NextId(List<NodeData> nodes)
        {
            int max = 1000;
            foreach (NodeData node in nodes)
                max = System.Math.Max(max, System.Math.Max(node.Id, NextId(node.Children)));
            return max;
        }

        public IEnumerator<SPNavigationNode> GetEnumerator()
        {
            foreach (NodeData data in _parent.Data.Children.ToArray())
                yield return new SPNavigationNode(_web, data, _parent.Data.Children);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
