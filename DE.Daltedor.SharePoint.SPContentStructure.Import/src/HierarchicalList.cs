using System.Collections.Generic;
using System.Xml.Serialization;
using DE.Daltedor.SharePoint.Common.Deployment;

namespace DE.Daltedor.SharePoint.SPContentStructure.Import
{
    /// <summary>
    /// A list of <see cref="NamedElement"/>s that is owned and defined by another <see cref="NamedElement"/>
    /// </summary>
    /// <typeparam name="TOwner">The type of the owner</typeparam>
    /// <typeparam name="TItem">The type of the list item</typeparam>
    public class HierarchicalList<TOwner, TItem> : List<TItem> where TOwner : NamedElement, IBaseItem where TItem : NamedElement<TOwner>
    {
        private TOwner _owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchicalList{TOwner,TItem}"/> class
        /// </summary>
        public HierarchicalList()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchicalList{TOwner,TItem}"/> class
        /// </summary>
        public HierarchicalList(TOwner owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Gets or sets the owner of the list
        /// </summary>
        /// <value>The owner of the <see cref="TItem"/>'s</value>
        public TOwner Owner
        {
            get
            {
                return _owner;
            }
            internal set
            {
                _owner = value;
                // Parent is not serialized, so setting the owner re-links every item already in
                // the list, including items added before the owner was known.
                foreach (TItem item in this)
                {
                    item.Parent = Owner;
                }
            }
        }

        /// <summary>
        /// Adds an object to the end of the list
        /// </summary>
        /// <param name="item">The object to be added to the end of the list.</param>
        public void Add(TItem item)
        {
            // This hides List.Add rather than overriding it, so items added through a List<TItem>
            // reference, Insert or AddRange keep their old Parent. A null item throws here before
            // anything is added.
            item.Parent = Owner;
            base.Add(item);
        }
    }
}
