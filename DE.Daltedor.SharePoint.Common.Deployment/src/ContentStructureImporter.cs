/*
 * Imports a content structure described in an XML file into a SharePoint web, either from a
 * feature receiver or for a given web URL. Execute deserializes the file into a ContentStructure,
 * resolves the target web, loads the file extension action types it lists, hands the structure to
 * Web.ImportWeb and afterwards runs the collected actions. The target web, receiver properties,
 * context flag and action dictionary are static so other deployment classes reach them without a
 * reference to the importer, and each run overwrites them.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using DE.Daltedor.SharePoint.Common.Deployment.FileExtensionActions;
using Microsoft.SharePoint;
using System.Diagnostics;
using System.IO;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    public class ContentStructureImporter {
        #region Fields (7) 

        private readonly string _contentStructureDescriptionXmlPath;
        private ContentStructure _contentStructure;
        private PropertyInfo _currentContextProperty;
        protected internal static FileExtensionActionDictionary _fileExtensionActions = new FileExtensionActionDictionary();
        protected internal static SPFeatureReceiverProperties ReceiverProperties { get; private set; }
        protected internal static SPWeb FeatureWeb { get; private set; }
        protected internal static bool CurrentContextInitiallySet { get; set; }

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// FeatureWeb is cleared so Execute resolves it from the feature's parent instead of
        /// keeping a web left over from an earlier run.
        /// </summary>
        private ContentStructureImporter(string contentStructureDescriptionXmlPath, SPFeatureReceiverProperties receiverProperties) {
            _contentStructureDescriptionXmlPath = contentStructureDescriptionXmlPath;
            ReceiverProperties = receiverProperties;
            FeatureWeb = null;
        }

        public ContentStructureImporter(string contentStructureDescriptionXmlPath, string webUrl) {
            _contentStructureDescriptionXmlPath = contentStructureDescriptionXmlPath;
            ReceiverProperties = null;
            // The site stays open: disposing it would close the web that the import uses.
            FeatureWeb = new SPSite(webUrl).OpenWeb();
        }

        #endregion Constructors 

        #region Methods (4) 

        // Public Methods (3) 

        /// <summary>
        /// Executes the content structure importer.
        /// </summary>
        public void Execute() {
            var serializer = new XmlSerializer(typeof (ContentStructure));
            var fileStream = File.OpenRead(_contentStructureDescriptionXmlPath);
            try {
                _contentStructure = (ContentStructure) serializer.Deserialize(fileStream);
            } catch(Exception exception) {
                Trace.WriteLine(exception.Message, "ContentStructureImporter::Execute:DeserializeXml");
                throw;
            } finally {
                // Closing in finally releases the file even when the XML does not fit
                // ContentStructure; the error is traced and rethrown.
                fileStream.Close();
            }

            try {
                if(FeatureWeb == null) {
                    // Only the feature-receiver constructor leaves FeatureWeb null; the URL
                    // constructor has already opened the web.
                    FeatureWeb = DeploymentHelper.GetWeb(ReceiverProperties.Feature.Parent);
                }
                // Recorded before the import: when a real SPContext exists, BaseItem's
                // CreateContext and ClearContext leave HttpContext.Current untouched.
                CurrentContextInitiallySet = SPContext.Current != null;
                LoadFileExtensionActions();
                // A root web has no parent web, so null is passed in its place.
                Web.ImportWeb(_contentStructure, FeatureWeb, FeatureWeb.IsRootWeb ? null : FeatureWeb.ParentWeb);
                // Runs only after ImportWeb returns, so a failing import skips the actions.
                _fileExtensionActions.Execute();
            } catch(Exception exception) {
                Trace.WriteLine(exception.Message, "ContentStructureImporter::Execute:ImportWeb");
                throw;
            }
        }

        /// <summary>
        /// Executes the content structure importer.
        /// </summary>
        /// <param name="contentStructureDescriptionXmlPath">The content structure description XML path.</param>
        /// <param name="receiverProperties">The receiver properties.</param>
        public static void Execute(string contentStructureDescriptionXmlPath, SPFeatureReceiverProperties receiverProperties) {
            var importer = new ContentStructureImporter(contentStructureDescriptionXmlPath, receiverProperties);
            importer.Execute();
        }

        /// <summary>
        /// Executes the content structure importer.
        /// </summary>
        /// <param name="contentStructureDescriptionXmlPath">The content structure description XML path.</param>
        /// <param name="webUrl">The web URL.</param>
        public static void Execute(string contentStructureDescriptionXmlPath, string webUrl) {
            var importer = new ContentStructureImporter(contentStructureDescriptionXmlPath, webUrl);
            importer.Execute();
        }

        // Private Methods (1) 

        /// <summary>
        /// Loads the file extensions and their actions.
        /// </summary>
        private void LoadFileExtensionActions() {
            // A fresh dictionary per run keeps actions loaded by an earlier import from running
            // again.
            _fileExtensionActions = new FileExtensionActionDictionary();
            if(_contentStructure.FileExtensionActions != null) {
                for(var i = 0; i < _contentStructure.FileExtensionActions.Length; i++) {
                    // Each entry is a type name resolved with Type.GetType, which needs an
                    // assembly-qualified name for types outside this assembly and mscorlib.
                    var fileExtensionActionType = Type.GetType(_contentStructure.FileExtensionActions[i]);
                    _fileExtensionActions.Add(fileExtensionActionType, ReceiverProperties);
                }
            }
        }

        #endregion Methods 
    }
}
