/*
 * List of child definitions that sets its owner as the Parent of each item added through Add, so
 * that every element in the definition tree knows the element that contains it.
 */
using System.Collections.Generic;

namespace DE.Daltedor.SharePoint.Common.Deployment
{
    /// <typeparam name="TOwner"></typeparam>
    /// <typeparam name="TItem"></typeparam>
    public class HierarchicalList<TOwner, TItem> : List<TItem>
        where TOwner : NamedElement
        where TItem : NamedElement<TOwner>
    {
        private TOwner owner;



        public HierarchicalList(TOwner owner)
            : base()
        { this.Owner = owner; }

        public TOwner Owner
        {
            get { return this.owner; }
            private set { this.owner = value; }
        }

        /// <summary>
        /// This hides List.Add rather than overriding it, so Parent is set only on calls made
        /// through this type. Insert, AddRange or a call through a List&lt;TItem&gt; reference
        /// leave Parent untouched.
        /// </summary>
        public new void Add(TItem item)
        {
            item.Parent = this.Owner;
            base.Add(item);
        }
    }
}
