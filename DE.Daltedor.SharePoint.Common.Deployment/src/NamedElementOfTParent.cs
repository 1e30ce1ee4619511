using System;
using System.Xml.Serialization;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    /// <summary>
    /// Basisklasse für alle Elemente, die einen Namen besitzen. Sie stellt die allgemeinen Eigenschaften zur Verfügung.
    /// </summary>
    [Serializable]
    public abstract class NamedElement<TParent> : NamedElement where TParent : NamedElement {
        private TParent _parent;
        private string _path;

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public TParent Parent {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Gets or sets the path. This is not the path where the item is deployed to. It is the path in the filesystem
        /// where the artifacts belonging to this item can be found. Normally the path is evaluated automatically using
        /// the item's parent's path and the item's title. If you want to override this default behaviour specify a path
        /// manually.
        /// Example with path:
        /// path = @"Deployment\Resources\Artifacts\Images"
        /// Example without path:
        /// path == @"Deployment\Resources\Artifacts\Documents" and this item's title == @"Images".
        /// </summary>
        /// <value>The path.</value>
        [XmlAttribute]
        public override string Path {
            get {
                // An explicit path always wins. The root returns its own value even when empty,
                // which ends the recursion.
                if(!String.IsNullOrEmpty(_path) || this.GetType() == typeof(ContentStructure)) {
                    return _path;
                }
                if(Parent != null) {
                    // Example: parent path @"Deployment\Resources\Artifacts\Documents" and title
                    // "Images" give @"Deployment\Resources\Artifacts\Documents\Images".
                    return Parent.Path + @"\" + Title;
                }
                // Thrown for a non-root item that has neither an explicit path nor a parent.
                throw new ArgumentNullException(string.Concat("No path specified for '", Title, "'"));
            }
            set {
                _path = value;
            }
        }
    }
}
