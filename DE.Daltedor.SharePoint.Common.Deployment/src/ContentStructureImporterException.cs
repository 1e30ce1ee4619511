/*
 * Exception raised by the content structure import when a step fails, such as a missing bulk
 * import folder, optionally wrapping the underlying error.
 */
using System;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    /// <summary>
    /// Error while importing a content structure.
    /// </summary>
    [Serializable]
    public class ContentStructureImporterException : Exception {
        public ContentStructureImporterException(string message) : base(message) {
        }

        public ContentStructureImporterException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}
