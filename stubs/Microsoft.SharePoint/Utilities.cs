// Stand-in for SharePoint's SPSecurity, SPContext, SPUtility and the SharePointPermission
// attribute, written for this project.
using System;
using System.IO;
using System.Security.Permissions;

namespace Microsoft.SharePoint
{
    public delegate void CodeToRunElevated();

    public static class SPSecurity
    {
        /// <summary>The stand-in has no accounts: the code simply runs.</summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    public class SPContext
    {
        /// <summary>No request runs here, so there is no current context.</summary>
        public static SPContext Current { get { return null; } }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class SharePointPermissionAttribute : Attribute
    {
        public SharePointPermissionAttribute(SecurityAction action)
        {
        }

        public bool ObjectModel { get; set; }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        /// <summary>A folder below the state folder (e.g. "Resources" for .resx files).</summary>
        public static string GetGenericSetupPath(string strSubdir)
        {
            return Path.Combine(StubState.Root, strSubdir);
        }
    }
}
