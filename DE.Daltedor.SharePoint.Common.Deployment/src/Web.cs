using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using Microsoft.SharePoint;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    /// <summary>
    /// Definition of a web: its properties, permissions, navigation, items and sub webs.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class Web : BaseItem<Web> {
        private Navigation _navigation;
        private HierarchicalList<Web, Item> _items;
        private List<BulkImport> _bulkImports;
        private HierarchicalList<Web, Web> _webs;

        public Web() {
            _items = new HierarchicalList<Web, Item>(this);
            _webs = new HierarchicalList<Web, Web>(this);
        }

        /// <summary>
        /// Gets or sets the navigation.
        /// </summary>
        [XmlElement(typeof(Navigation))]
        public Navigation Navigation {
            get { return _navigation; }
            set { _navigation = value; }
        }

        /// <summary>
        /// Gets or sets the items (files) of this web.
        /// </summary>
        [XmlElement("Item", typeof(Item))]
        public HierarchicalList<Web, Item> Items {
            get { return _items; }
            set { _items = value; }
        }

        /// <summary>
        /// Gets or sets the folders whose files are imported as items of this web.
        /// </summary>
        [XmlElement("BulkImport")]
        public List<BulkImport> BulkImports {
            get { return _bulkImports; }
            set { _bulkImports = value; }
        }

        /// <summary>
        /// Gets or sets the sub webs.
        /// </summary>
        [XmlElement("Web", typeof(Web))]
        public HierarchicalList<Web, Web> Webs {
            get { return _webs; }
            set { _webs = value; }
        }

        /// <summary>
        /// Imports the web definition into the given web.
        /// </summary>
        /// <param name="webDefinition">The web definition.</param>
        /// <param name="web">The existing web, or null if there is none.</param>
        /// <param name="parentWeb">The parent web.</param>
        protected internal static void ImportWeb(Web webDefinition, SPWeb web, SPWeb parentWeb) {
            Trace.WriteLine("Try to import web '" + webDefinition.Title + "' with url '" + webDefinition.Url + "'.", "ContentStructureImporter:ImportWeb");
            // The root definition is the web the structure is imported into; the action of a sub
            // web is done against its parent web.
            if(webDefinition.Parent != null) {
                var url = webDefinition.Url ?? webDefinition.Title;
                switch(webDefinition.Action) {
                    case ActionType.Add:
                        if(web == null) {
                            web = parentWeb.Webs.Add(url);
                        }
                        break;
                    case ActionType.Replace:
                        if(web != null) {
                            web.Delete();
                        }
                        web = parentWeb.Webs.Add(url);
                        break;
                    case ActionType.Delete:
                        if(web != null) {
                            web.Delete();
                        }
                        return;
                }
                if(web == null) {
                    return;
                }
            }

            if(webDefinition.Properties != null) {
                ModifyObjectProperties(webDefinition, web);
            }
            web.Update();
            Permissions.SetPermissions(webDefinition, web, web);
            if(webDefinition.Navigation != null) {
                Navigation.ModifyNavigation(webDefinition.Navigation, web.Navigation);
            }
            for(var i = 0; i < webDefinition.Items.Count; i++) {
                Item.ImportItem(webDefinition.Items[i], web);
            }
            if(webDefinition.BulkImports != null) {
                for(var i = 0; i < webDefinition.BulkImports.Count; i++) {
                    Item.ImportBulk(webDefinition, webDefinition.BulkImports[i], web);
                }
            }
            for(var i = 0; i < webDefinition.Webs.Count; i++) {
                var subWebDefinition = webDefinition.Webs[i];
                ImportWeb(subWebDefinition, web.Webs[subWebDefinition.Url ?? subWebDefinition.Title], web);
            }
            Trace.WriteLine("Web '" + webDefinition.Title + "' with url '" + webDefinition.Url + "' imported.", "ContentStructureImporter:ImportWeb");
        }
    }
}
