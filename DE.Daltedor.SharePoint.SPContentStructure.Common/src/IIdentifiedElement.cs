/*
 * Declares the identity contract: an element's title, id, name and url, which one its Identifier
 * holds, and an Action.
 */
namespace DE.Daltedor.SharePoint.SPContentStructure.Common
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Names which property an Identifier value stands for; None is zero.
    /// </summary>
    public enum IdentifierType
    {
        None,
        Url,
        Id,
        Name,
        Title
    }

    public interface IIdentifiedElement
    {
        string Identifier
        {
            get;
            set;
        }

        IdentifierType IdentifierType
        {
            get;
            set;
        }

        ActionType Action
        {
            get;
            set;
        }

        string Title
        {
            get;
            set;
        }

        string Id
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        string Url
        {
            get;
            set;
        }
    }
}
