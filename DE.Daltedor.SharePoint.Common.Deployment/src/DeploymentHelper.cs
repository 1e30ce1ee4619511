/*
 * Resolves a feature parent to a web: an SPSite yields its root web, and anything else is cast to
 * SPWeb.
 */
using Microsoft.SharePoint;

namespace DE.Daltedor.SharePoint.Common.Deployment
{
    static internal class DeploymentHelper
    {
        static internal SPWeb GetWeb(object parent)
        {
            if (parent is SPSite)
                return ((SPSite)parent).RootWeb;
            else
                return (SPWeb)parent;
        }
    }
}
