namespace DE.Daltedor.SharePoint.SPContentStructure.Import
{
    /// <summary>
    /// Interface for defining creation of an site element
    /// </summary>
    /// <typeparam name="TSPObjectToModify">The type of the object to modify</typeparam>
    /// <typeparam name="TSPParentObject">The type of the parent object</typeparam>
    public interface IDefinition<TSPObjectToModify, in TSPParentObject>
    {
        /// <summary>
        /// Gets the updated site element
        /// </summary>
        TSPObjectToModify UpdatedSPObject { get; }

        /// <summary>
        /// Updates an given SharePoint object to reflect the changes to the definition
        /// </summary>
        /// <param name="objectToMofify">The SharePoint object to modify</param>
        /// <param name="parentObjectToModify">The parent SharePoint Object</param>
        void ImportDefinition(TSPObjectToModify objectToMofify, TSPParentObject parentObjectToModify);
    }

    /// <summary>
    /// Interface for all named elements
    /// </summary>
    public interface INamedElement
    {
        /// <summary>
        /// Gets or sets the title
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// Gets or sets the action type
        /// </summary>
        ActionType Action { get; set; }
    }

    /// <summary>
    /// Interface for all named elements that have a parent
    /// </summary>
    /// <typeparam name="TParent">The type of the parent element</typeparam>
    public interface INamedElement<TParent> : INamedElement
    {
        /// <summary>
        /// Gets or sets the parent element
        /// </summary>
        TParent Parent { get; set; }
    }
}
