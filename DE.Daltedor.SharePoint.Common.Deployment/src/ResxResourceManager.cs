/*
 * Resource manager that reads strings from .resx files in a folder. For base name "Strings" and
 * culture "de-DE", it loads "Strings.de-DE.resx" if that file exists and otherwise loads
 * "Strings.resx". The createIfNotExists and tryParents arguments are not used, parent cultures
 * such as "de" are not tried, and each call creates a new ResXResourceSet.
 */
using System.Globalization;
using System.IO;
using System.Resources;

namespace DE.Daltedor.SharePoint.Common.Deployment {
    /// <summary>
    /// Resource manager over the .resx files of a folder: "name.culture.resx" first, then the
    /// neutral "name.resx".
    /// </summary>
    public class ResxResourceManager : ResourceManager {
        private readonly string _resourceDirectory;

        public ResxResourceManager(string baseName, string resourceDirectory) {
            BaseNameField = baseName;
            _resourceDirectory = resourceDirectory;
        }

        protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents) {
            var filePath = Path.Combine(_resourceDirectory, BaseNameField + "." + culture.Name + ".resx");
            if(!File.Exists(filePath)) {
                filePath = Path.Combine(_resourceDirectory, BaseNameField + ".resx");
            }
            return new ResXResourceSet(filePath);
        }
    }
}
