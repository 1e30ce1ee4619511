using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;

namespace DE.Daltedor.SharePoint.Common.Deployment.FileExtensionActions
{
    /// <summary>
    /// Interface to be  implemented by extentions of files
    /// </summary>
    interface IFileExtensionAction
    {
        /// <summary>
        /// The SPFeatureReceiverProperties from the SharePoint feature.
        /// </summary>
        SPFeatureReceiverProperties FeatureReceiverProperties { get; set; }

        #region Methods
        /// <summary>
        /// Perform action on a given file path.
        /// </summary>
        /// <param name="filePath">The specific file path.</param>
        void ExecuteAction(string filePath);

        /// <summary>
        /// Perform action on a specific item (item definition from CFG file and SharePoint file.
        /// </summary>
        /// <param name="itemDefinition">The item definition - as given in the CFG file.</param>
        /// <param name="file">The SharePoint file object.</param>
        void ExecuteAction(Item itemDefinition, SPFile file);
        #endregion Methods
    }
}
