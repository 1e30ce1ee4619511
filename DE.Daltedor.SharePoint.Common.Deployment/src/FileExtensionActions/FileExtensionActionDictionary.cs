/*
 * Maps file extensions to handler objects and runs them while a feature deploys files. Handlers
 * are registered by type; their SupportedFileExtension attributes decide which extensions they
 * serve. The per-file Execute runs each matching handler at once or only records the file's
 * folder. The parameterless Execute then runs those folder-level handlers. So all Add calls should
 * come first, then one Execute per file, then Execute().
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using DE.Daltedor.SharePoint.Common.Deployment.FileExtensionActions;
using System.IO;

namespace DE.Daltedor.SharePoint.Common.Deployment.FileExtensionActions
{
    public class FileExtensionActionDictionary
    {
        /// <summary>
        /// Keyed by attribute, so one handler instance with several attributes appears under
        /// several keys.
        /// </summary>
        private Dictionary<SupportedFileExtension, IFileExtensionAction> _fileExtensionActions;
        /// <summary>
        /// Lower-cased extension to its first registered attribute; it serves as a quick check that
        /// any handler exists.
        /// </summary>
        private Dictionary<String, SupportedFileExtension> _supportedFileExtensions;
        /// <summary>
        /// Folders recorded per handler instance, each folder at most once.
        /// </summary>
        private Dictionary<IFileExtensionAction, List<string>> _deferredFolders;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileExtensionActionDictionary"/> class.
        /// </summary>
        public FileExtensionActionDictionary()
        {
            this._fileExtensionActions = new Dictionary<SupportedFileExtension, IFileExtensionAction>();
            this._supportedFileExtensions = new Dictionary<string, SupportedFileExtension>();
            this._deferredFolders = new Dictionary<IFileExtensionAction, List<string>>();
        }

        /// <summary>
        /// Adds the specified file extension action type.
        /// </summary>
        /// <param name="fileExtensionActionType">Type of the file extension action.</param>
        /// <param name="properties">The feature receiver properties.</param>
        public void Add(Type fileExtensionActionType, SPFeatureReceiverProperties properties)
        {
            IFileExtensionAction fileExtensionAction = (IFileExtensionAction)Activator.CreateInstance(fileExtensionActionType);
            fileExtensionAction.FeatureReceiverProperties = properties;
            
            // Inherited attributes count too. A type without the attribute is created but never
            // registered.
            object[] customAttributes = fileExtensionActionType.GetCustomAttributes(typeof(SupportedFileExtension), true);
            for (int i = 0; i < customAttributes.Length; i++)
            {
                SupportedFileExtension fileAction = (SupportedFileExtension)customAttributes[i];

                // Dictionary.Add throws if an equal attribute is already a key.
                this._fileExtensionActions.Add(fileAction, fileExtensionAction);
                
                if (!this._supportedFileExtensions.ContainsKey(fileAction.FileExtension.ToLowerInvariant()))
                    this._supportedFileExtensions.Add(fileAction.FileExtension.ToLowerInvariant(), fileAction);
            }
        }

        public void Execute(Item itemDefinition, SPFile file)
        {
            if (file == null)
                return;

            // Path.GetExtension keeps the dot, so "App.JS" gives ".js". An attribute matches only
            // if its FileExtension also carries the dot.
            string extension = Path.GetExtension(file.Name).ToLowerInvariant();
            if (this._supportedFileExtensions.ContainsKey(extension))
            {
                // Every handler registered for the extension runs. Handlers whose attribute has
                // ExecuteForEachFile false only remember the file's folder here; Execute() runs
                // them once per folder.
                foreach (KeyValuePair<SupportedFileExtension, IFileExtensionAction> pair in this._fileExtensionActions)
                {
                    if (pair.Key.FileExtension.ToLower() == extension)
                    {
                        if (pair.Key.ExecuteForEachFile)
                            pair.Value.ExecuteAction(itemDefinition, file);
                        else
                        {
                            // Cuts the item path at its last slash or backslash:
                            // "Scripts/lib/a.js" gives "Scripts/lib". A path with no separator
                            // gives -1, which Math.Max turns into 0, so the folder is "".
                            string folder = itemDefinition.Path.Substring(0, Math.Max(0, itemDefinition.Path.LastIndexOfAny(new char[] { '\\', '/' })));
                            if (!this._deferredFolders.ContainsKey(pair.Value))
                                this._deferredFolders.Add(pair.Value, new List<string>());
                            if (!this._deferredFolders[pair.Value].Contains(folder))
                                this._deferredFolders[pair.Value].Add(folder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the handlers with ExecuteForEachFile false once for each folder they remembered.
        /// </summary>
        public void Execute()
        {
            // The lists are never cleared, so calling this twice runs every recorded folder again.
            foreach (KeyValuePair<IFileExtensionAction, List<string>> pair in this._deferredFolders)
            {
                foreach (string folder in pair.Value)
                    pair.Key.ExecuteAction(folder);
            }
        }
    }
}
