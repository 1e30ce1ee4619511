/*
 * Imports a tree of navigation node definitions into the quick launch. Existing nodes are matched
 * by title only, using an exact and case-sensitive comparison. Add, Replace, Modify or Delete is
 * applied to the matched node, and the same method then recurses into the child definitions. It
 * passes along the resulting node as the new parent and searches only that node's children for
 * matches.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Microsoft.SharePoint.Navigation;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    /// <summary>
    /// Definition of a quick launch node and its child nodes.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class NavigationItem : BaseItem<NavigationItem> {
        private HierarchicalList<NavigationItem, NavigationItem> _navigationItems;

        public NavigationItem() {
            // Children added through this list get this item as their Parent.
            _navigationItems = new HierarchicalList<NavigationItem, NavigationItem>(this);
        }

        /// <summary>
        /// Gets or sets the child navigation items.
        /// </summary>
        [XmlElement("NavigationItem", typeof(NavigationItem))]
        public HierarchicalList<NavigationItem, NavigationItem> NavigationItems {
            get { return _navigationItems; }
            set { _navigationItems = value; }
        }

        /// <summary>
        /// Gets the quick launch node with the item's title, or null if there is none.
        /// </summary>
        protected internal static SPNavigationNode GetNavigationItem(NavigationItem item, SPNavigation navigation) {
            return FindNode(navigation.QuickLaunch, item.Title);
        }

        /// <summary>
        /// Imports the navigation item and its children.
        /// </summary>
        /// <param name="item">The navigation item definition.</param>
        /// <param name="node">The existing node, or null if there is none.</param>
        /// <param name="parentNode">The parent node.</param>
        protected internal static void ImportNavigationItem(NavigationItem item, SPNavigationNode node, SPNavigationNode parentNode) {
            Trace.WriteLine("Try to import navigation item '" + item.Title + "' with url '" + item.Url + "'.", "ContentStructureImporter:ImportNavigationItem");
            // Any action outside these four leaves the node as it was passed in and still imports
            // the children.
            switch(item.Action) {
                case ActionType.Add:
                    // An existing node keeps its position, URL and children, while its child
                    // definitions are still processed.
                    if(node == null) {
                        node = parentNode.Children.AddAsLast(new SPNavigationNode(item.Title, item.Url));
                    }
                    break;
                case ActionType.Replace:
                    if(node != null) {
                        node.Delete();
                    }
                    // The new node goes to the end of the parent's children, so a replaced node
                    // moves to the last position. Its former children are not kept.
                    node = parentNode.Children.AddAsLast(new SPNavigationNode(item.Title, item.Url));
                    break;
                case ActionType.Modify:
                    if(node != null) {
                        // The node was found by this same title, so in effect only its Url
                        // changes. For example, a node "Docs" gets the definition's Url.
                        node.Title = item.Title;
                        node.Url = item.Url;
                        node.Update();
                    }
                    break;
                case ActionType.Delete:
                    if(node != null) {
                        node.Delete();
                    }
                    // Returns before the children, since they were removed with the node.
                    return;
            }
            // This is reached when Modify finds no node, in which case the child definitions are
            // skipped.
            if(node == null) {
                return;
            }
            for(var i = 0; i < item.NavigationItems.Count; i++) {
                var child = item.NavigationItems[i];
                // Children are searched only beneath the current node, so equal titles under
                // different parents do not collide.
                ImportNavigationItem(child, FindNode(node.Children, child.Title), node);
            }
            Trace.WriteLine("Navigation item '" + item.Title + "' with url '" + item.Url + "' imported.", "ContentStructureImporter:ImportNavigationItem");
        }

        private static SPNavigationNode FindNode(SPNavigationNodeCollection nodes, string title) {
            foreach(SPNavigationNode node in nodes) {
                // Returns the first node with exactly this title, compared case-sensitively, or
                // null when none matches.
                if(node.Title == title) {
                    return node;
                }
            }
            return null;
        }
    }
}
