namespace DE.Daltedor.SharePoint.SPContentStructure.Common
{
    public interface IHierarchicalElement : IIdentifiedElement
    {
        /// <summary>
        /// Lets code walk up the tree without knowing each level's concrete parent type.
        /// </summary>
        IHierarchicalElement Parent
        {
            get;
            set;
        }

        // recursively inherits the behaviour from parent to child elements
        bool Recursive
        {
            get;
            set;
        }
    }
}
