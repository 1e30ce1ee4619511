using System;
using System.Xml.Serialization;
using DE.Daltedor.SharePoint.Common.Deployment;

namespace DE.Daltedor.SharePoint.SPContentStructure.Import
{
    /// <summary>
    /// Base class for all named elements
    /// </summary>
    [Serializable]
    public abstract class NamedElement : INamedElement
    {
        /// <summary>
        /// Gets or sets the name of the element
        /// </summary>
        [XmlAttribute]
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets the action type of the element 
        /// </summary>
        [XmlAttribute]
        public ActionType Action { get; set; }
    }

    /// <summary>
    /// Base class for all named elements
    /// </summary>
    /// <typeparam name="TParent">The parent type</typeparam>
    [Serializable]
    public abstract class NamedElement<TParent> : NamedElement, INamedElement<TParent> where TParent : NamedElement, IBaseItem
    {
        /// <summary>
        /// Gets or sets the parent element
        /// </summary>
        [XmlIgnore]
        public TParent Parent { get; set; }
    }
}
