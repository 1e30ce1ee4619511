/*
 * Generic base for elements in a tree that point to a typed parent and can inherit settings from
 * it. Recursive and Action are worked out again on each read by walking up through Parent. The
 * parent must therefore be set before these values mean anything. Parent and
 * ImportDefinitionObject are left out of XML serialization.
 */
namespace DE.Daltedor.SharePoint.SPContentStructure.Common
{
    using System.Xml.Serialization;

    public class HierarchicalElement<TParent> : IdentifiedElement, IHierarchicalElement
        where TParent : IHierarchicalElement
    {
        /// <summary>
        /// Own action; the default None applies until a value is set or deserialized.
        /// </summary>
        private ActionType _action = ActionType.None;
        private bool _recursive = false;
        private TParent _parent;
        private object _importDefinitionObject;

        [XmlIgnore]
        public TParent Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        [XmlIgnore]
        IHierarchicalElement IHierarchicalElement.Parent
        {
            get
            {
                return this.Parent;
            }
            set
            {
                // The cast throws when the value is not a TParent.
                this.Parent = (TParent)value;
            }
        }

        [XmlAttribute]
        public bool Recursive
        {
            // Parent.Recursive resolves the same way up the chain, so this is true if this element
            // or any ancestor set it.
            get
            {
                // Use own value if parent is null (indicating root element) or parent is non-recursive, otherwise inherit from parent
                return Parent == null || !Parent.Recursive ? _recursive : Parent.Recursive;
            }
            set
            {
                _recursive = value;
            }
        }

        [XmlAttribute]
        public override ActionType Action
        {
            // Each recursive parent in turn defers upward. So with a root set to Recursive and
            // Delete, every descendant reads Delete whatever it set itself.
            get
            {
                // Inherit value from container element if parent is not null and parent is recursive
                return Parent != null && Parent.Recursive ? Parent.Action : _action;
            }
            set
            {
                _action = value;
            }
        }

        [XmlIgnore]
        public object ImportDefinitionObject
        {
            get
            {
                return _importDefinitionObject;
            }
            set
            {
                _importDefinitionObject = value;
            }
        }
    }
}
