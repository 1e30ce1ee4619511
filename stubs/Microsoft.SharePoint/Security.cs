// Stand-in for SharePoint's security classes (ISecurableObject, role definitions and role
// assignments), written for this project. Role assignments are kept per web and per file as
// <RoleAssignment Member=".." Roles="Read;Contribute"/> in the site's XML file.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public interface ISecurableObject
    {
        SPRoleAssignmentCollection RoleAssignments { get; }

        void BreakRoleInheritance(bool CopyRoleAssignments);

        void ResetRoleInheritance();
    }

    public class SPRoleDefinition
    {
        internal SPRoleDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SPRoleDefinitionCollection
    {
        private readonly List<string> _names;

        internal SPRoleDefinitionCollection(List<string> names)
        {
            _names = names;
        }

        public int Count { get { return _names.Count; } }

        public SPRoleDefinition this[int index] { get { return new SPRoleDefinition(_names[index]); } }
    }

    public class SPRoleDefinitionBindingCollection
    {
        internal readonly List<string> Names = new List<string>();

        public bool Contains(SPRoleDefinition roleDefinition)
        {
            return Names.Contains(roleDefinition.Name);
        }

        public void Add(SPRoleDefinition roleDefinition)
        {
            Names.Add(roleDefinition.Name);
        }
    }

    public class SPRoleAssignment
    {
        private readonly SPRoleDefinitionBindingCollection _bindings = new SPRoleDefinitionBindingCollection();

        /// <summary>
        /// Only the login name is kept. Email, name and notes are ignored, while SharePoint stores
        /// them with the member.
        /// </summary>
        public SPRoleAssignment(string loginName, string email, string name, string notes)
        {
            LoginName = loginName;
        }

        internal string LoginName { get; private set; }

        public SPRoleDefinitionBindingCollection RoleDefinitionBindings { get { return _bindings; } }
    }

    /// <summary>The role assignments of one web or file; each change is saved at once.</summary>
    public class SPRoleAssignmentCollection
    {
        private readonly SecurableData _data;
        private readonly SPSite _site;

        internal SPRoleAssignmentCollection(SecurableData data, SPSite site)
        {
            _data = data;
            _site = site;
        }

        /// <summary>Adds the member's roles to its assignment on this object.</summary>
        public void Add(SPRoleAssignment roleAssignment)
        {
            if (!_data.HasUniqueRoleAssignments)
                throw new InvalidOperationException("This operation is not allowed on an object that inherits permissions.");
            RoleAssignmentData assignment = _data.RoleAssignments.Find(a => a.Member == roleAssignment.LoginName);
            if (assignment == null)
                _data.RoleAssignments.Add(assignment = new RoleAssignmentData { Member = roleAssignment.LoginName, Roles = "" });
            List<string> roles = new List<string>(assignment.Roles.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string role in roleAssignment.RoleDefinitionBindings.Names)
                if (!roles.Contains(role))
                    roles.Add(role);
            assignment.Roles = string.Join(";", roles.ToArray());
            _site.Save();
        }

        internal static void Break(SecurableData data, SecurableData parent, bool copyRoleAssignments, SPSite site)
        {
            if (data.HasUniqueRoleAssignments)
                return;
            data.HasUniqueRoleAssignments = true;
            data.RoleAssignments.Clear();
            if (copyRoleAssignments && parent != null)
                foreach (RoleAssignmentData assignment in parent.RoleAssignments)
                    data.RoleAssignments.Add(new RoleAssignmentData { Member = assignment.Member, Roles = assignment.Roles });
            site.Save();
        }

        internal static void Reset(SecurableData data, SPSite site)
        {
            data.HasUniqueRoleAssignments = false;
            data.RoleAssignments.Clear();
            site.Save();
        }
    }
}
