namespace DE.Daltedor.SharePoint.SPContentStructure.Common
{
    /// <summary>
    /// Keyed list that keeps each item's Parent pointing at the list's Owner.
    /// </summary>
    public class HierarchicalList<TOwner, TItem> : IdentifierCollection<TItem>
        where TOwner : IHierarchicalElement
        where TItem : IHierarchicalElement
    {
        private TOwner _owner;

        public HierarchicalList()
        {
        }

        public HierarchicalList(TOwner owner)
        {
            this.Owner = owner;
        }

        public TOwner Owner
        {
            get
            {
                return _owner;
            }
            // Replacing the owner re-parents every item already in the list, so items never keep
            // pointing at an old owner.
            set
            {
                _owner = value;
                // Update all items in the existing list with the new owner
                foreach (TItem item in this)
                    item.Parent = Owner;
            }
        }

        /// <summary>
        ///  Adds an item to the owner's collection.
        /// </summary>
        public void Add(TItem item)
        {
            // Parent is set before insertion so the item already inherits Recursive and Action
            // from the owner when it joins the list.
            item.Parent = Owner;
            base.Add(item);
        }
    }
}
