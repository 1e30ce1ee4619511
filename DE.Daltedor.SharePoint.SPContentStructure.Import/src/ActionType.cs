namespace DE.Daltedor.SharePoint.SPContentStructure.Import
{
    /// <summary>
    /// The action type
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Nothing should happen with the target
        /// </summary>
        None,
        /// <summary>
        /// Adds the item contained in <see cref="IDefinition{TSPObjectToModify,TSPParentObject}.UpdatedSPObject"/> if it does not exist, or updates the item
        /// with the same name if it already exists
        /// </summary>
        AddOrUpdate,
        /// <summary>
        /// Replaces the item with the same name with the item contained in <see cref="IDefinition{TSPObjectToModify,TSPParentObject}.UpdatedSPObject"/>.
        /// If the item does not exist yet, it will be created.
        /// </summary>
        Replace,
        /// <summary>
        /// Adds the item contained in <see cref="IDefinition{TSPObjectToModify,TSPParentObject}.UpdatedSPObject"/> if it does not exist, or replaces the item
        /// with the same name if it already exists
        /// </summary>
        AddOrUpdateOrReplace,
        /// <summary>
        /// Deletes this item
        /// </summary>
        Delete,
        /// <summary>
        /// Moves target to the target <see cref="Store.Action.Target"/>
        /// </summary>
        Move
    }
}
