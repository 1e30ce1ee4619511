/*
 * Holds a web's navigation settings as read from the content structure XML and applies them to a
 * web. ModifyNavigation writes the include and inheritance flags into the web's property bag as
 * "True" or "False" strings. It sets the sort method only when none is stored yet. It then matches
 * each top-level NavigationItem by title in the quick launch and imports it there. A final
 * web.Update persists the property changes.
 */
using System;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;

namespace DE.Daltedor.SharePoint.Common.Deployment
{
    /// <summary>
    /// Nested NavigationItems are built by NavigationItem's own constructor, which makes each
    /// nested item its parent's owner.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    [XmlRoot(Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure", IsNullable = false)]
    public class Navigation
    {
        private bool includePagesField;
        private bool includeSubSitesField;
        private bool includeHeadingsField;
        private bool inheritNavigationField;

        /// <summary>
        /// Records whether InheritNavigation was set, either from XML or in code. This lets an
        /// absent attribute default to true instead of to false.
        /// </summary>
        private bool inheritNavigationFieldSpecified;
        private bool includeAuthoredLinksField;
        private NavigationSortMethodType sortMethodField;
        private HierarchicalList<NavigationItem, NavigationItem> navigationItemsField;

        public Navigation()
        {
            // Top-level items get a null owner, so their Parent stays null once added.
            this.NavigationItems = new HierarchicalList<NavigationItem, NavigationItem>(null);
        }

        [XmlAttribute]
        public bool IncludePages
        {
            get { return this.includePagesField; }
            set { this.includePagesField = value; }
        }

        [XmlAttribute]
        public bool IncludeSubSites
        {
            get { return this.includeSubSitesField; }
            set { this.includeSubSitesField = value; }
        }


        [XmlAttribute]
        public bool IncludeHeadings
        {
            get { return this.includeHeadingsField; }
            set { this.includeHeadingsField = value; }
        }

        [XmlAttribute]
        public bool InheritNavigation
        {
            get
            {
                // If the attribute is absent, Specified is false and the getter returns true. If
                // the attribute is "false", the setter has set Specified, and false is returned.
                return InheritNavigationSpecified ? this.inheritNavigationField : true;
            }
            set
            {
                this.inheritNavigationField = value;
                // Every assignment counts as specified, including one that assigns true.
                InheritNavigationSpecified = true;
            }
        }

        [XmlIgnore]
        public bool InheritNavigationSpecified
        {
            get { return this.inheritNavigationFieldSpecified; }
            set { this.inheritNavigationFieldSpecified = value; }
        }

        [XmlAttribute]
        public bool IncludeAuthoredLinks
        {
            get { return this.includeAuthoredLinksField; }
            set { this.includeAuthoredLinksField = value; }
        }

        [XmlAttribute]
        public NavigationSortMethodType SortMethod
        {
            get { return this.sortMethodField; }
            set { this.sortMethodField = value; }
        }

        [XmlElement("NavigationItem", typeof(NavigationItem))]
        public HierarchicalList<NavigationItem, NavigationItem> NavigationItems
        {
            get { return this.navigationItemsField; }
            set { this.navigationItemsField = value; }
        }

        protected internal static void ModifyNavigation(Navigation navigationDefinition, SPNavigation navigation)
        {
            try
            {
                SPWeb web = navigation.Web;
                // bool.ToString yields "True" or "False", and these strings are stored as the
                // property values.
                BaseItem<NavigationItem>.ModifyProperty("__IncludeSubSitesInNavigation", navigationDefinition.IncludeSubSites.ToString(), false, web.AllProperties);
                BaseItem<NavigationItem>.ModifyProperty("__IncludePagesInNavigation", navigationDefinition.IncludePages.ToString(), false, web.AllProperties);
                BaseItem<NavigationItem>.ModifyProperty("__IncludeAuthoredLinksInNavigation", navigationDefinition.IncludeAuthoredLinks.ToString(), false, web.AllProperties);
                BaseItem<NavigationItem>.ModifyProperty("__IncludeHeadingsInNavigation", navigationDefinition.IncludeHeadings.ToString(), false, web.AllProperties);
                BaseItem<NavigationItem>.ModifyProperty("__InheritCurrentNavigation", navigationDefinition.InheritNavigation.ToString(), false, web.AllProperties);

                // An ordering method already stored on the web is kept, so a re-import does not
                // override a sort order that was changed later.
                if (!web.AllProperties.ContainsKey("__NavigationOrderingMethod"))
                {
                    // The sort method is stored as its integer enum value.
                    BaseItem<NavigationItem>.ModifyProperty("__NavigationOrderingMethod", (int)navigationDefinition.SortMethod, false, web.AllProperties);
                }

                // This is the node that owns the quick launch collection. New top-level items are
                // added to its Children, the same collection GetNavigationItem searches.
                SPNavigationNode ql = navigation.QuickLaunch.Parent;
                if (navigationDefinition.NavigationItems != null)
                {
                    for (int i = 0; i < navigationDefinition.NavigationItems.Count; i++)
                    {
                        NavigationItem item = navigationDefinition.NavigationItems[i];
                        // Returns null when no quick launch node has the item's title.
                        // ImportNavigationItem treats null as "no existing node".
                        SPNavigationNode itemNavigationNode = NavigationItem.GetNavigationItem(item, navigation);
                        NavigationItem.ImportNavigationItem(item, itemNavigationNode, ql);
                    }
                }
                // Without this call, the property bag changes made above would not be saved.
                web.Update();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
