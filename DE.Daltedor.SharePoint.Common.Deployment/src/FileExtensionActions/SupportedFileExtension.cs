using System;

namespace DE.Daltedor.SharePoint.Common.Deployment.FileExtensionActions
{
    /// <summary>
    /// Names the file extension (with its leading dot) that a file extension action handles, and
    /// whether it runs for each file or once per folder at the end of the import.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SupportedFileExtension : Attribute
    {
        private readonly string _fileExtension;
        private readonly bool _executeForEachFile;

        public SupportedFileExtension(string fileExtension, bool executeForEachFile)
        {
            _fileExtension = fileExtension;
            _executeForEachFile = executeForEachFile;
        }

        public string FileExtension
        {
            get { return _fileExtension; }
        }

        public bool ExecuteForEachFile
        {
            get { return _executeForEachFile; }
        }
    }
}
