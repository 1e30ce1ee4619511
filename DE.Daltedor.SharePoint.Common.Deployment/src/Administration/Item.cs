namespace DE.Daltedor.SharePoint.Common.Deployment.Administration
{
    /// <summary>
    /// A named job parameter or scheduling value.
    /// </summary>
    public class Item
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
