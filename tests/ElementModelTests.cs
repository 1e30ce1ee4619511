/*
 * Checks the inheritance rules of the two hierarchical element models, Common and Import, using
 * minimal subclasses declared inside the class. Chain builds parent-linked nodes and gives each
 * node its own Action based on its position. The tests compare that own value with the effective
 * Action and Recursive values the node reports, both while it has a parent and after it is
 * detached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DE.Daltedor.SharePoint.Common.Deployment;
using Xunit;
using Common = DE.Daltedor.SharePoint.SPContentStructure.Common;
using Import = DE.Daltedor.SharePoint.SPContentStructure.Import;

namespace DE.Daltedor.Tests
{
    public class ElementModelTests
    {
        /// <summary>
        /// An empty subclass, so the generic base can be created with itself as the parent type.
        /// </summary>
        public class Node : Common.HierarchicalElement<Node>
        {
        }

        private static Node Chain(params bool[] recursive)
        {
            Node parent = null;
            for (int i = 0; i < recursive.Length; i++)
                parent = new Node { Parent = parent, Recursive = recursive[i], Action = (Common.ActionType)(i + 1) };
            return parent;
        }

        [Fact]
        public void Common_RecursiveAndActionInheritFromRecursiveParents()
        {
            Node root = Chain(false);
            Assert.Equal(Common.ActionType.AddOrUpdate, root.Action);
            Node underPlain = Chain(false, false);
            Assert.Equal(Common.ActionType.Replace, underPlain.Action);
            // A recursive root makes its grandchild recursive and passes down its Action, even
            // through a non-recursive middle node.
            Node grandchild = Chain(true, false, false);
            Assert.True(grandchild.Recursive);
            Assert.Equal(Common.ActionType.AddOrUpdate, grandchild.Action);
            // Once detached, the node reports its own Recursive and Action values again.
            grandchild.Parent = null;
            Assert.False(grandchild.Recursive);
            Assert.Equal(Common.ActionType.AddOrUpdateOrReplace, grandchild.Action);
        }

        [Fact]
        public void Common_ListReparentsOnOwnerChangeAndRejectsDuplicateIdentifier()
        {
            var list = new Common.HierarchicalList<Node, Node>();
            var item = new Node { Identifier = "a" };
            list.Add(item);
            var owner = new Node { Recursive = true, Action = Common.ActionType.Delete };
            // Setting Owner re-parents items that were already added, and they then inherit the
            // recursive owner's Delete action.
            list.Owner = owner;
            Assert.Same(owner, item.Parent);
            Assert.Equal(Common.ActionType.Delete, item.Action);
            // Identifiers must be unique within one list.
            Assert.Throws<ArgumentException>(() => list.Add(new Node { Identifier = "a" }));
        }

        /// <summary>
        /// Implements IBaseItem with null members only, because the test needs just the owner type,
        /// not any data.
        /// </summary>
        public class Owner : Import.NamedElement, IBaseItem
        {
            public List<Property> Properties { get { return null; } }
            public Permissions Permissions { get { return null; } }
            public string Url { get { return null; } }
            public string AbsoluteUrl { get { return null; } }
            public Hashtable GetProperiesAsHashtable(CultureInfo culture) { return null; }
        }

        public class Child : Import.NamedElement<Owner>
        {
        }

        [Fact]
        public void Import_AddAndOwnerSetParentOnItemsBeforeAndAfter()
        {
            var owner = new Owner();
            var list = new Import.HierarchicalList<Owner, Child>();
            var before = new Child();
            list.Add(before);
            // The setter is internal to the library.
            list.GetType().GetProperty("Owner").SetValue(list, owner, null);
            var after = new Child();
            list.Add(after);
            Assert.Same(owner, before.Parent);
            Assert.Same(owner, after.Parent);
            // Whether an item is added before Owner is set, after it, or through the constructor's
            // owner, it gets the owner as Parent.
            Assert.Same(owner, new Import.HierarchicalList<Owner, Child>(owner) { new Child() }[0].Parent);
        }
    }
}
