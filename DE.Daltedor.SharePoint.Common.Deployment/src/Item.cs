/*
 * Imports file definitions into a SharePoint web. ImportItem finds the file by Url or by Title and
 * applies the definition's add, replace, modify or delete action. If the file exists afterwards,
 * it runs the check-in, publish or approve step, then permissions, then file extension actions,
 * then web parts, in that order. ImportBulk turns each file under a folder into a temporary Item
 * that carries the folder's action, and sends it through ImportItem. UploadFile reads the source
 * bytes for the Add and Replace paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using Microsoft.SharePoint;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    /// <summary>
    /// Definition of an item (a file) of a web, with its file action and web parts.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://daltedor/2009/07/Deployment/1.0/ContentStructure")]
    public class Item : BaseItem<Web> {
        private FileActionType _fileAction;
        private List<WebPart> _webParts;

        /// <summary>
        /// Gets or sets the action done on the file after the item's action.
        /// </summary>
        [XmlAttribute]
        public FileActionType FileAction {
            get { return _fileAction; }
            set { _fileAction = value; }
        }

        /// <summary>
        /// Gets or sets the web parts of the page.
        /// </summary>
        [XmlElement("WebPart")]
        public List<WebPart> WebParts {
            get { return _webParts; }
            set { _webParts = value; }
        }

        /// <summary>
        /// Imports the item into the web.
        /// </summary>
        /// <param name="itemDefinition">The item definition.</param>
        /// <param name="web">The web.</param>
        protected internal static void ImportItem(Item itemDefinition, SPWeb web) {
            // The Title acts as the site-relative file URL when no Url is given. Bulk items always
            // carry a Url.
            var url = itemDefinition.Url ?? itemDefinition.Title;
            Trace.WriteLine("Try to import item '" + itemDefinition.Title + "' with url '" + url + "'.", "ContentStructureImporter:ImportItem");
            var file = web.GetFile(url);
            switch(itemDefinition.Action) {
                case ActionType.Add:
                    // Add never overwrites. An existing file is kept as it is but still goes
                    // through the file action, permissions and web parts below.
                    if(!file.Exists) {
                        file = UploadFile(itemDefinition, web, url);
                    }
                    break;
                case ActionType.Replace:
                    // Replace always uploads. The overwrite flag passed in UploadFile lets it
                    // replace an existing file.
                    file = UploadFile(itemDefinition, web, url);
                    break;
                case ActionType.Modify:
                    if(file.Exists) {
                        // Each definition property is written into the file's property bag. The
                        // single file.Update call after the loop persists all of them at once.
                        foreach(DictionaryEntry property in itemDefinition.GetProperiesAsHashtable(web.Locale)) {
                            ModifyProperty((string)property.Key, property.Value, false, file.Properties);
                        }
                        file.Update();
                    }
                    break;
                case ActionType.Delete:
                    if(file.Exists) {
                        file.Delete();
                    }
                    // Delete returns at once, so none of the later steps run against the removed
                    // file.
                    return;
            }
            // This is reached when Modify finds no file. The file action, permissions and web
            // parts are skipped for a file that does not exist.
            if(!file.Exists) {
                return;
            }

            // Each of these steps passes an empty comment. Any other FileAction value leaves the
            // file's state unchanged.
            switch(itemDefinition.FileAction) {
                case FileActionType.CheckIn:
                    file.CheckIn("");
                    break;
                case FileActionType.Publish:
                    file.Publish("");
                    break;
                case FileActionType.Approve:
                    file.Approve("");
                    break;
            }
            // Permissions apply to the file's list item, and role definitions are looked up from
            // this web.
            Permissions.SetPermissions(itemDefinition, file.Item, web);
            ContentStructureImporter._fileExtensionActions.Execute(itemDefinition, file);

            // When WebParts is null or empty, no limited web part manager is opened and no context
            // is created.
            if(itemDefinition.WebParts != null && itemDefinition.WebParts.Count > 0) {
                // The context is the full page address. For url "Pages/default.aspx" it is the
                // web's Url followed by "/Pages/default.aspx".
                itemDefinition.CreateContext(web.Url + "/" + url);
                try {
                    using(var webPartManager = file.GetLimitedWebPartManager(PersonalizationScope.Shared)) {
                        for(var i = 0; i < itemDefinition.WebParts.Count; i++) {
                            var webPartDefinition = itemDefinition.WebParts[i];
                            System.Web.UI.WebControls.WebParts.WebPart existingWebPart = null;
                            // A part matches when its ID equals the definition's Title. The loop
                            // does not stop at a match, so with several matches the last one wins.
                            // With no match, null is passed and ImportWebPart receives no existing
                            // part.
                            foreach(System.Web.UI.WebControls.WebParts.WebPart webPart in webPartManager.WebParts) {
                                if(webPart.ID == webPartDefinition.Title) {
                                    existingWebPart = webPart;
                                }
                            }
                            webPartDefinition.ImportWebPart(webPartDefinition, existingWebPart, webPartManager);
                        }
                    }
                } finally {
                    // This runs in finally, so the context is cleared even when a web part import
                    // throws.
                    itemDefinition.ClearContext();
                }
            }
            Trace.WriteLine("Item '" + itemDefinition.Title + "' with url '" + url + "' imported.", "ContentStructureImporter:ImportItem");
        }

        /// <summary>
        /// Imports every file below the bulk import's folder as an item of the web.
        /// </summary>
        /// <param name="webDefinition">The web definition.</param>
        /// <param name="bulkImport">The bulk import.</param>
        /// <param name="web">The web.</param>
        protected internal static void ImportBulk(Web webDefinition, BulkImport bulkImport, SPWeb web) {
            // The path is resolved through GetFeatureRootedPath before any existence check.
            var folder = GetFeatureRootedPath(bulkImport.Path);
            Trace.WriteLine("Try to import folder '" + folder + "'.", "ContentStructureImporter:ImportBulk");
            // A missing folder ends the bulk import quietly only when IgnoreIfPathNotExists is
            // set. Otherwise the import stops with an exception.
            if(!Directory.Exists(folder)) {
                if(bulkImport.IgnoreIfPathNotExists) {
                    return;
                }
                throw new ContentStructureImporterException("The bulk import path '" + folder + "' does not exist");
            }
            // Subfolders are included. For folder "C:\f\Pages" and file "C:\f\Pages\sub\a.aspx",
            // the relative part "\sub\a.aspx" becomes "/sub/a.aspx" and then the Url "sub/a.aspx".
            // Bulk items set no Title or WebParts, and FileAction keeps its default value.
            foreach(var filePath in Directory.GetFiles(folder, "*", SearchOption.AllDirectories)) {
                var itemDefinition = new Item {
                    Url = filePath.Substring(folder.Length).Replace('\\', '/').TrimStart('/'),
                    Path = filePath,
                    Action = bulkImport.Action,
                    Parent = webDefinition
                };
                ImportItem(itemDefinition, web);
            }
        }

        private static SPFile UploadFile(Item itemDefinition, SPWeb web, string url) {
            var content = File.ReadAllBytes(GetFeatureRootedPath(itemDefinition.Path));
            // The whole file is read into memory. The definition's properties are applied at
            // upload, and the final true argument allows an existing file to be overwritten.
            return web.Files.Add(url, content, itemDefinition.GetProperiesAsHashtable(web.Locale), true);
        }
    }
}
