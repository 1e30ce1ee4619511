/*
 * Holds Item entries looked up by their Name, so adding a second entry with an existing name
 * throws ArgumentException.
 */
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace DE.Daltedor.SharePoint.Common.Deployment.Administration
{
    public class JobParameterCollection : System.Collections.ObjectModel.KeyedCollection<string, Item>
    {
        protected override string GetKeyForItem(Item item)
        {
            return item.Name;
        }
    }
}
