/*
 * Keyed collection that looks items up by their Identifier string; adding a second item with an
 * existing Identifier throws ArgumentException.
 */
namespace DE.Daltedor.SharePoint.SPContentStructure.Common
{
    using System.Collections.ObjectModel;

    public class IdentifierCollection<TItem> : KeyedCollection<string, TItem>
        where TItem : IIdentifiedElement
    {
        protected override string GetKeyForItem(TItem item)
        {
            return item.Identifier;
        }
    }
}
