using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Xml.Serialization;
using Microsoft.SharePoint;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    /// <summary>
    /// Basisklasse für alle Elemente die eine Web-URL besitzen (z.B. Web, SPList, Field, ContentType).
    /// </summary>
    [Serializable]
    public abstract class BaseItem<TParent> : NamedElement<TParent>, IBaseItem where TParent : NamedElement, IBaseItem {
        private List<Property> _properties;
        private Permissions _permissions;
        private string _url;

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>The properties.</value>
        [XmlArrayItem("Property")]
        public List<Property> Properties {
            get { return _properties; }
            set { _properties = value; }
        }

        /// <summary>
        /// Gets or sets the permissions.
        /// </summary>
        /// <value>The permissions.</value>
        [XmlElement(typeof(Permissions))]
        public Permissions Permissions {
            get { return _permissions; }
            set { _permissions = value; }
        }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>The URL.</value>
        [XmlAttribute]
        public string Url {
            get { return _url; }
            set { _url = value; }
        }

        /// <summary>
        /// Gets the absolute URL of this item by resolving its parent's URL.
        /// </summary>
        /// <value>The absolute URL.</value>
        [XmlAttribute]
        public string AbsoluteUrl {
            get {
                // The root ContentStructure resolves to an empty string, so its direct children
                // get no leading slash and the recursion through Parent ends here.
                if(this.GetType() == typeof(ContentStructure)) {
                    return "";
                }
                if(Parent != null) {
                    // Url falls back to Title when null. Example: root "" plus child Url "sites"
                    // gives "sites", and a grandchild titled "news" with no Url gives
                    // "sites/news".
                    return Parent.AbsoluteUrl + ((String.IsNullOrEmpty(Parent.AbsoluteUrl)) ? "" : "/") + (Url ?? Title);
                }
                // Reached by any non-root item whose Parent was never set, such as one that was
                // deserialized but not wired to its parent.
                throw new ArgumentNullException("Can not resolve AbsoluteUrl. No parent specified for '" + Title + "'");
            }
        }

        /// <summary>
        /// Gets this items's properies as key/value-pairs in form of a hashtable.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public Hashtable GetProperiesAsHashtable(CultureInfo culture) {
            var hashtable = new Hashtable();
            if(Properties != null) {
                for(var i = 0; i < Properties.Count; i++) {
                    // Hashtable.Add throws if two properties share a Name, and it also throws if a
                    // Name is null.
                    hashtable.Add(Properties[i].Name, ResolveResource(Properties[i].Value, culture));
                }
            }
            return hashtable;
        }

        /// <summary>
        /// Updates the item's properties by modifying the item with the given properties.
        /// </summary>
        /// <param name="itemDefinition">The item definition.</param>
        /// <param name="objectToModifyProperties">The SharePoint object to modify.</param>
        protected static void ModifyObjectProperties(IBaseItem itemDefinition, object objectToModifyProperties) {
            Trace.WriteLine("Try to modify object properties '" + itemDefinition.Title + "' with url '" + itemDefinition.AbsoluteUrl + "'.", "ContentStructureImporter:ModifyObjectProperties");
            var objectType = objectToModifyProperties.GetType();
            // Unlike GetProperiesAsHashtable, this loop requires Properties to be non-null.
            for(var i = 0; i < itemDefinition.Properties.Count; i++) {
                var property = itemDefinition.Properties[i];
                // Property names are matched case-sensitively against public properties of the
                // runtime type, not against the declared type.
                var propertyInfo = objectType.GetProperty(property.Name);
                if(propertyInfo == null) {
                    throw new ContentStructureImporterException("Can not modify property '" + property.Name + "' because it does not exist in the object of type '" + objectType.Name + "'");
                }
                var objectValue = propertyInfo.GetValue(objectToModifyProperties, null);
                // Compares through ToString so that unchanged values are not written again. A null
                // definition value against a null current value counts as unchanged.
                if((objectValue != null && objectValue.ToString() != property.Value) || (objectValue == null && property.Value != null)) {
                    object value = property.Value;
                    if(propertyInfo.PropertyType.IsEnum) {
                        // Enum.Parse accepts member names, comma-separated flag names or numeric
                        // strings, and throws on unknown names.
                        value = Enum.Parse(propertyInfo.PropertyType, property.Value);
                    } else if(propertyInfo.PropertyType != typeof(string)) {
                        // Convert.ChangeType formats by the current thread culture and throws for
                        // values it cannot convert.
                        value = Convert.ChangeType(value, propertyInfo.PropertyType);
                    }
                    propertyInfo.SetValue(objectToModifyProperties, value, null);
                    Trace.WriteLine("Change property '" + property.Name + "' of item '" + (itemDefinition.Title ?? itemDefinition.Url) + "'");
                }
            }
            Trace.WriteLine("Object properties modified '" + itemDefinition.Title + "' with url '" + itemDefinition.AbsoluteUrl + "'.", "ContentStructureImporter:ModifyObjectProperties");
        }

        /// <summary>
        /// Modifies an object's property.
        /// </summary>
        /// <param name="propertyKey">The property key.</param>
        /// <param name="propertyValue">The property value.</param>
        /// <param name="modifyIfPropertyValueIsNull">if set to <c>true</c> [modify if property value is null].</param>
        /// <param name="properties">The hashtable with the properties.</param>
        protected internal static void ModifyProperty(string propertyKey, object propertyValue, bool modifyIfPropertyValueIsNull, Hashtable properties) {
            if(properties == null) {
                return;
            }
            // When the flag is false, a null value leaves any existing entry untouched.
            if(!modifyIfPropertyValueIsNull && propertyValue == null) {
                return;
            }
            Trace.WriteLine("Try to modify property '" + propertyKey + "' with value '" + propertyValue + "'.", "ContentStructureImporter:ModifyProperty");
            // Overwrites existing keys instead of calling Add, which would throw on a duplicate
            // key.
            if(properties.ContainsKey(propertyKey)) {
                properties[propertyKey] = propertyValue;
            } else {
                properties.Add(propertyKey, propertyValue);
            }
            Trace.WriteLine("Property '" + propertyKey + "' with value '" + propertyValue + "' modified.", "ContentStructureImporter:ModifyProperty");
        }

        /// <summary>
        /// Creates absolute URL accroding to the given parent URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="parentUrl">The parent URL.</param>
        /// <returns></returns>
        protected static string GetRootedUrl(string url, string parentUrl) {
            if(!String.IsNullOrEmpty(url)) {
                // Server-relative ("/"), "http"-prefixed and UNC ("\\\\") URLs are returned
                // unchanged.
                if(url.StartsWith("/") || url.StartsWith("http") || url.StartsWith("\\\\")) {
                    return url;
                }
                // A trailing slash on the parent is trimmed to avoid "//". Example: "news" under
                // "/sites/a/" gives "/sites/a/news". parentUrl must be non-null on this path.
                return parentUrl.TrimEnd('/') + "/" + url;
            }
            // A null or empty url yields null, not the parent URL.
            return null;
        }

        /// <summary>
        /// Removes the namespace from the given string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="namespaceUri">The namespace URI.</param>
        /// <returns></returns>
        protected static string RemoveNamespace(string input, string namespaceUri) {
            // Removes only an exact default-namespace declaration written with double quotes.
            // Prefixed declarations remain.
            return input.Replace("xmlns=\"" + namespaceUri + "\"", "");
        }

        /// <summary>
        /// Creates a fake HttpContext for processing.
        /// </summary>
        /// <param name="contextUrl">The context URL.</param>
        protected internal void CreateContext(string contextUrl) {
            Trace.WriteLine("Try to create context.", "ContentStructureImporter:CreateContext");
            // If context is set by invoking web service method an context shouldn't be created.
            if(ContentStructureImporter.CurrentContextInitiallySet) {
                return;
            }
            var request = new HttpRequest(System.IO.Path.GetFileName(contextUrl), contextUrl, null);
            request.Browser = new HttpBrowserCapabilities();
            // Response output is written to a StringWriter that is never read.
            var response = new HttpResponse(new StringWriter());
            var context = new HttpContext(request, response);
            // Without an identity, context.User stays null.
            var identity = WindowsIdentity.GetCurrent();
            if(identity != null) {
                context.User = new WindowsPrincipal(identity);
            }
            // Replaces the current context until ClearContext runs, so the two calls must be
            // paired.
            HttpContext.Current = context;
            Trace.WriteLine("Context created.", "ContentStructureImporter:CreateContext");
        }

        /// <summary>
        /// Clears the fake HttpContext.
        /// </summary>
        protected internal void ClearContext() {
            Trace.WriteLine("Try to clear context.", "ContentStructureImporter:ClearContext");
            // If context is set by invoking web service method an context shouldn't be cleared.
            if(ContentStructureImporter.CurrentContextInitiallySet) {
                return;
            }
            HttpContext.Current = null;
            Trace.WriteLine("Context cleared.", "ContentStructureImporter:ClearContext");
        }
    }
}
