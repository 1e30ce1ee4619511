using System.Globalization;
using System.Collections;
using System.Collections.Generic;

namespace DE.Daltedor.SharePoint.Common.Deployment
{
    /// <summary>
    /// Defines the type of action is to be executed for an item
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// No action defined
        /// </summary>
        None,

        /// <summary>
        /// The replace action type
        /// </summary>
        Replace,

        /// <summary>
        /// The add action type
        /// </summary>
        Add,

        /// <summary>
        /// The modify action type
        /// </summary>
        Modify,

        /// <summary>
        /// The delete action type
        /// </summary>
        Delete,

        /// <summary>
        /// The move action type
        /// </summary>
        Move,
    }

    /// <summary>
    /// Defines the action type for items having a file
    /// </summary>
    public enum FileActionType
    {
        /// <summary>
        /// No action defined
        /// </summary>
        None,

        /// <summary>
        /// The check in action type
        /// </summary>
        CheckIn,

        /// <summary>
        /// The publish action type
        /// </summary>
        Publish,

        /// <summary>
        /// The approve action type
        /// </summary>
        Approve
    }

    /// <summary>
    /// The navigation sort method type.
    /// </summary>
    public enum NavigationSortMethodType
    {
        /// <summary>
        /// The automacially navigation sort method.
        /// </summary>
        Automacially,
        /// <summary>
        /// The sub sites manually pages automatically navigation sort method.
        /// </summary>
        SubSitesManuallyPagesAutomatically,
        /// <summary>
        /// The manually navigation sort method.
        /// </summary>
        Manually
    }

    /// <summary>
    /// The Qualifier type
    /// </summary>
    public enum QualifierType
    {
        /// <summary>
        /// Filter value is a SharePoint object ID
        /// </summary>
        Id,

        /// <summary>
        /// Filter value is a SharePoint object name
        /// </summary>
        Name
    }
    /// <summary>
    /// Role Inheritance types
    /// </summary>
    public enum RoleInheritanceType
    {

        /// <summary>
        /// Nothing to do with the inheritance
        /// </summary>
        None,
        /// <summary>
        /// The reset inheritance type
        /// </summary>
        Reset,
        /// <summary>
        /// The break inheritance type
        /// </summary>
        Break,

        /// <summary>
        /// The Break and CopyRoleAssignments inheritance type
        /// </summary>
        BreakCopyFromParent
    }

    /// <summary>
    /// Base item interface implemented by all configuration items
    /// </summary>
    public interface IBaseItem
    {
        /// <summary>
        /// The title of the item
        /// </summary>
        string Title { get; }

        /// <summary>
        /// The properties list of the item
        /// </summary>
        List<Property> Properties { get; }

        /// <summary>
        /// The permissions list of the item
        /// </summary>
        Permissions Permissions { get; }

        /// <summary>
        /// The relative site url
        /// </summary>
        string Url { get; }

        /// <summary>
        /// The absolute site url
        /// </summary>
        string AbsoluteUrl { get; }

        /// <summary>
        /// returns a hasttable of item properies calculated with resource
        /// from namespace cutlure
        /// </summary>
        /// <param name="culture">namespace culture, if provided</param>
        /// <returns></returns>
        Hashtable GetProperiesAsHashtable(CultureInfo culture);
    }
}
