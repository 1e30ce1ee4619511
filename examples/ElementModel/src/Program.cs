using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DE.Daltedor.SharePoint.Common.Deployment;
using Common = DE.Daltedor.SharePoint.SPContentStructure.Common;
using Import = DE.Daltedor.SharePoint.SPContentStructure.Import;
using Element = DE.Daltedor.SharePoint.SPContentStructure.Common.HierarchicalElement<DE.Daltedor.SharePoint.SPContentStructure.Common.IHierarchicalElement>;

namespace ElementModel
{
    /// <summary>
    /// Does the caller's part for the element model libraries: builds an owner and a list of
    /// elements named on the command line and prints what each element gets from its owner.
    /// Usage: ElementModel.exe &lt;Action&gt; &lt;true|false&gt; &lt;name&gt; [&lt;name&gt; ...]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var owner = new Element
            {
                Identifier = "owner",
                Action = (Common.ActionType)Enum.Parse(typeof(Common.ActionType), args[0]),
                Recursive = bool.Parse(args[1])
            };
            var elements = new Common.HierarchicalList<Common.IHierarchicalElement, Element>(owner);
            var items = new Import.HierarchicalList<Owner, Child>(new Owner { Title = "owner" });
            for (int i = 2; i < args.Length; i++)
            {
                elements.Add(new Element { Identifier = args[i] });
                items.Add(new Child { Title = args[i] });
            }
            foreach (var element in elements)
                Console.WriteLine("Common {0}: Action={1} Recursive={2}", element.Identifier, element.Action, element.Recursive);
            foreach (var item in items)
                Console.WriteLine("Import {0}: Parent={1}", item.Title, item.Parent.Title);
        }
    }

    /// <summary>
    /// The caller's owner type; the members that the example does not use return null.
    /// </summary>
    class Owner : Import.NamedElement, IBaseItem
    {
        public List<Property> Properties { get { return null; } }
        public Permissions Permissions { get { return null; } }
        public string Url { get { return null; } }
        public string AbsoluteUrl { get { return null; } }
        public Hashtable GetProperiesAsHashtable(CultureInfo culture) { return null; }
    }

    /// <summary>
    /// The caller's item type.
    /// </summary>
    class Child : Import.NamedElement<Owner>
    {
    }
}
