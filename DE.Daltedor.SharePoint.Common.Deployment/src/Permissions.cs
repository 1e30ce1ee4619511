/*
 * Applies the permission definitions of a web or an item to a SharePoint securable object.
 * SetPermissions first adjusts role inheritance as the definition requests. For each Permission,
 * it then splits the role names, resolves each name through GetRoleDefinition, and binds the found
 * definitions to a role assignment for the user. GetRoleDefinition looks through the given web
 * first and climbs to parent webs while role definitions are inherited.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.SharePoint;

namespace DE.Daltedor.SharePoint.Common.Deployment
{
    [Serializable]
    [XmlRoot(Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class Permissions
    {

        private RoleInheritanceType roleInheritanceField;
        private bool resetRoleInheritanceField;
        private List<Permission> itemsField;

        [XmlAttribute]
        public RoleInheritanceType RoleInheritance
        {
            get { return this.roleInheritanceField; }
            set { this.roleInheritanceField = value; }
        }

        [XmlAttribute]
        public bool ResetRoleInheritance
        {
            get { return this.resetRoleInheritanceField; }
            set { this.resetRoleInheritanceField = value; }
        }

        [XmlElement("Permission")]
        public List<Permission> Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }

        /// <summary>
        /// Sets the permissions.
        /// </summary>
        /// <param name="itemDefinition">The item definition.</param>
        /// <param name="sharePointObject">The SharePoint ISecurableObject.</param>
        /// <param name="parentWeb">The parent web.</param>
        protected internal static void SetPermissions(IBaseItem itemDefinition, ISecurableObject sharePointObject, SPWeb parentWeb)
        {
            Trace.WriteLine("Try to set permissions on '" + itemDefinition.Title + "' with url '" + itemDefinition.Url + "'.", "ContentStructureImporter:SetPermissions");
            // When the definition has no Permissions, the object is left exactly as it is, and
            // only the first trace line is written.
            if (sharePointObject == null || itemDefinition.Permissions == null)
                return;

            // Break and BreakCopyFromParent both end with unique permissions. Reset only restores
            // inheritance. Any other value leaves inheritance as it is.
            if (itemDefinition.Permissions.RoleInheritance == RoleInheritanceType.Break || itemDefinition.Permissions.RoleInheritance == RoleInheritanceType.BreakCopyFromParent)
            {
                // Resetting first discards the existing unique assignments, so the break that
                // follows starts again from the parent's permissions.
                if (itemDefinition.Permissions.ResetRoleInheritance)
                    sharePointObject.ResetRoleInheritance();
                
                // The parent's assignments are copied only for BreakCopyFromParent. Plain Break
                // starts without them.
                sharePointObject.BreakRoleInheritance(itemDefinition.Permissions.RoleInheritance == RoleInheritanceType.BreakCopyFromParent);
            }
            else if (itemDefinition.Permissions.RoleInheritance == RoleInheritanceType.Reset)
                sharePointObject.ResetRoleInheritance();

            // The loop reads Items.Count, so Items must be non-null whenever a Permissions element
            // is present.
            for (int i = 0; i < itemDefinition.Permissions.Items.Count; i++)
            {
                Permission permission = itemDefinition.Permissions.Items[i];
                // For example, "Read;;Contribute," yields "Read" and "Contribute", and empty
                // entries are dropped.
                string[] roles = permission.Roles.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                // The assignment is built from the user's login name alone, with no email, display
                // name or notes.
                SPRoleAssignment roleAssignment = new SPRoleAssignment(permission.User, null, null, null);
                for (int j = 0; j < roles.Length; j++)
                {
                    // The lookup starts at this web and is told whether the web keeps its own role
                    // definitions.
                    SPRoleDefinition roleDefinition = GetRoleDefinition(parentWeb, roles[j], parentWeb.HasUniqueRoleDefinitions);
                    // Role names that cannot be resolved are skipped. A name repeated in the list
                    // adds no second binding.
                    if (roleDefinition != null && !roleAssignment.RoleDefinitionBindings.Contains(roleDefinition))
                    {
                        roleAssignment.RoleDefinitionBindings.Add(roleDefinition);
                        sharePointObject.RoleAssignments.Add(roleAssignment);
                    }
                }
            }
            Trace.WriteLine("Permissions on '" + itemDefinition.Title + "' with url '" + itemDefinition.Url + "' set.", "ContentStructureImporter:SetPermissions");
        }

        /// <summary>
        /// Gets the role definition.
        /// </summary>
        /// <param name="parentWeb">The parent web.</param>
        /// <param name="role">The role.</param>
        /// <param name="hasUniqueRoleDefinitions">if set to <c>true</c> [has unique role definitions].</param>
        /// <returns></returns>
        private static SPRoleDefinition GetRoleDefinition(SPWeb parentWeb, string role, bool hasUniqueRoleDefinitions)
        {
            // Names are compared exactly and case-sensitively. The first match returns
            // immediately.
            for (int i = 0; i < parentWeb.RoleDefinitions.Count; i++)
            {
                if (parentWeb.RoleDefinitions[i].Name == role)
                    return parentWeb.RoleDefinitions[i];
            }
            
            // The search climbs only while the current web inherits its role definitions and has a
            // parent. It stops at the first web with unique definitions, or at the root, and
            // returns null if the name is still not found.
            if (parentWeb.ParentWeb != null && !hasUniqueRoleDefinitions)
                return GetRoleDefinition(parentWeb.ParentWeb, role, parentWeb.ParentWeb.HasUniqueRoleDefinitions);
            
            return null;
        }
    }
}
